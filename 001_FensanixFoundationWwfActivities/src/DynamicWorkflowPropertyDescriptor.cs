/*
 * Exposes one entry of an activity's ParameterBindings as if it were an ordinary property, so a
 * property grid can show it. Reads and writes go through the binding with the descriptor's Name,
 * found by reflection on the component type.
 */
using System;
using System.ComponentModel;
using System.Workflow.ComponentModel;

namespace Fensanix.Foundation.Wwf.Activities
{
	/// <summary>
	/// A property that an activity does not declare: its value is the one of the activity's
	/// parameter binding of the same name.
	/// </summary>
	public class DynamicWorkflowPropertyDescriptor : PropertyDescriptor
	{
		private readonly Type m_componentType;
		private readonly Type m_propertyType;

		/// <summary>
		/// Passing null attributes gives the property no attributes of its own.
		/// </summary>
		public DynamicWorkflowPropertyDescriptor(Type componentType, string name, Type propertyType)
			: base(name, null)
		{
			m_componentType = componentType;
			m_propertyType = propertyType;
		}

		public override Type ComponentType
		{
			get { return m_componentType; }
		}

		public override Type PropertyType
		{
			get { return m_propertyType; }
		}

		public override bool IsReadOnly
		{
			get { return false; }
		}

		public override bool CanResetValue(object component)
		{
			return false;
		}

		public override void ResetValue(object component)
		{
		}

		public override bool ShouldSerializeValue(object component)
		{
			// The value is serialized with the ParameterBindings collection.
			return false;
		}

		public override object GetValue(object component)
		{
			WorkflowParameterBindingCollection bindings = GetBindings(component);
			// A name with no binding yet reads as null, not as an error.
			return bindings.Contains(Name) ? bindings[Name].Value : null;
		}

		public override void SetValue(object component, object value)
		{
			WorkflowParameterBindingCollection bindings = GetBindings(component);
			// The first write creates the binding, so setting a value never fails because the
			// binding is missing.
			if (!bindings.Contains(Name))
			{
				bindings.Add(new WorkflowParameterBinding(Name));
			}

			bindings[Name].Value = value;
			// Raises ValueChanged so that listeners, such as a property grid, pick up the new
			// value.
			OnValueChanged(component, EventArgs.Empty);
		}

		private WorkflowParameterBindingCollection GetBindings(object component)
		{
			// Requires the component type to have a public ParameterBindings property of type
			// WorkflowParameterBindingCollection.
			return (WorkflowParameterBindingCollection)m_componentType.GetProperty("ParameterBindings").GetValue(component, null);
		}
	}
}
