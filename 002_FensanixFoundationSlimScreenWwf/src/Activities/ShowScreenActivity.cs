using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Reflection;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Design;
using Fensanix.Foundation;
using Fensanix.Foundation.Diagnostics;
using Fensanix.Foundation.Messages;
using Fensanix.Foundation.SlimScreen.Wwf.LocalServices;
using Fensanix.Foundation.Wwf;
using Fensanix.Foundation.Wwf.Activities;

namespace Fensanix.Foundation.SlimScreen.Wwf.Activities
{
	///<summary>
	/// The activity that shows a screen.
	///</summary>
	[Designer(typeof(ShowScreenActivityDesigner), typeof(IDesigner))]
	public class ShowScreenActivity : BaseActivity, IDynamicPropertyTypeProvider
	{
		#region Members
		private static readonly ILog s_log = LogProvider.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		#endregion

		#region Constructors
		///<summary>
		/// Constructor.
		/// Used in the toolbox item, for example.
		///</summary>
		public ShowScreenActivity()
		{
			s_log.Debug(".ctor -- Start");

			InitializeComponent();
			// The collection is read-only metadata, so it can only be set once here; later code
			// only adds to the instance returned by the getter.
			SetReadOnlyPropertyValue(ParameterBindingsProperty, new WorkflowParameterBindingCollection(this));

			s_log.Debug(".ctor -- Done");
		}

		///<summary/>
		[DebuggerNonUserCode]
		private void InitializeComponent()
		{
			Name = "ShowScreenActivity";
		}
		#endregion

		#region Internal
		#endregion

		#region Dependency Properties
		///<summary>
		/// The according dependency property - see the ShowScreenActivity.ParameterBindings property for more details.
		///</summary>
		public static readonly DependencyProperty ParameterBindingsProperty = DependencyProperty.Register("ParameterBindings", typeof(WorkflowParameterBindingCollection), typeof(ShowScreenActivity), new PropertyMetadata(DependencyPropertyOptions.Metadata | DependencyPropertyOptions.ReadOnly, new Attribute[] { new BrowsableAttribute(false), new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content) }));

		///<summary>
		/// The parameter bindings collection used to pass the input parameters to the Screen.
		/// <para>
		/// Note that each getter call creates a new instance - you can only use it for modifications.
		/// </para>
		///</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public WorkflowParameterBindingCollection ParameterBindings
		{
			// The cast yields null rather than throwing if the stored value is not a binding
			// collection.
			get { return (GetValue(ParameterBindingsProperty) as WorkflowParameterBindingCollection); }
		}

		///<summary>
		/// The according dependency property - see the ShowScreenActivity.ScreenType property for more details.
		///</summary>
		public static readonly DependencyProperty ScreenTypeProperty = DependencyProperty.Register("ScreenType", typeof(Type), typeof(ShowScreenActivity));
		///<summary>
		/// The According dependency property - see the ShowScreenActivity.ScreenCultureInfo property for more details.
		///</summary>
		public static readonly DependencyProperty ScreenCultureInfoProperty = DependencyProperty.Register("ScreenCultureInfo", typeof(System.Globalization.CultureInfo), typeof(ShowScreenActivity));

		///<summary>
		/// The type of the screen that will be displayed.
		///</summary>
		[Description("The type of the screen that will be displayed.")]
		[Category("Input")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(null)]
		[Editor(typeof(TypeBrowserEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[RefreshProperties(RefreshProperties.All)]
		public Type ScreenType
		{
			get { return (Type)GetValue(ScreenTypeProperty); }
			set { SetValue(ScreenTypeProperty, value); }
		}

		///<summary>
		/// The culture info of the screen that will be displayed.
		/// <para>You must set the string representation of a culture, not just a culture.</para>
		/// <para>Examples of culture strings: cs-CZ, en-GB.</para>
		///</summary>
		[Description("The culture info of the screen that will be displayed.")]
		[Category("Input")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(null)]
		public System.Globalization.CultureInfo ScreenCultureInfo
		{
			get { return (System.Globalization.CultureInfo)GetValue(ScreenCultureInfoProperty); }
			set { SetValue(ScreenCultureInfoProperty, value); }
		}
		#endregion

		/// <summary>
		/// Returns the access type of the property.
		/// </summary>
		/// <param name="serviceProvider">A service container from the Workflow Foundation designer.</param>
		/// <param name="propertyName">The name of the property to retrieve.</param>
		/// <returns></returns>
		public AccessTypes GetAccessType(IServiceProvider serviceProvider, string propertyName)
		{
			// Every dynamic property is reported as read-only to the designer, since values only
			// flow into the screen.
			return AccessTypes.Read;
		}

		/// <summary>
		/// Returns the type of the property with the specified name.
		/// This method uses the GetPropertyDescriptors method to return the PropertyDescriptor object for the specified property, and then returns the PropertyType from that object.
		/// </summary>
		/// <param name="serviceProvider">A service container from the Workflow Foundation designer.</param>
		/// <param name="propertyName">The name of the propery to retrieve.</param>
		/// <returns></returns>
		public System.Type GetPropertyType(IServiceProvider serviceProvider, string propertyName)
		{
			// Descriptors are rebuilt from the screen type on each call, so a changed ScreenType
			// is reflected immediately; with no screen type the dictionary stays empty and null is
			// returned.
			Dictionary<string, object> properties = new Dictionary<string, object>();
			GetPropertyDescriptors(properties);
			if (properties.ContainsKey(propertyName))
			{
				// Entries of any other descriptor kind fall through to null as well.
				DynamicWorkflowPropertyDescriptor descriptor = properties[propertyName] as DynamicWorkflowPropertyDescriptor;
				if (descriptor != null)
					return descriptor.PropertyType;
			}

			return null;
		}

		/// <summary>
		/// Initializes the dynamic properties of the activity. This method overrides the base implementation to add dynamic properties to the ParameterBindings collection, if no such a property already exists.
		/// Note: the name of each property must be unique.
		/// </summary>
		protected override void InitializeProperties()
		{
			s_log.Debug("InitializeProperties -- Start");
			// Bindings already present are kept with their values; only names new to the screen
			// type get an empty binding, so calling this again adds no duplicates.
			WorkflowParameterBindingCollection bindings = ParameterBindings;
			Dictionary<string, object> properties = new Dictionary<string, object>();
			// Bindings whose names no longer match a screen property are not removed here.
			GetPropertyDescriptors(properties);
			foreach (KeyValuePair<string, object> kv in properties)
			{
				if (!bindings.Contains(kv.Key))
				{
					s_log.DebugFormat("InitializeProperties -- Added property '{0}'", kv.Key);
					bindings.Add(new WorkflowParameterBinding(kv.Key));
				}
				else
				{
					s_log.DebugFormat("InitializeProperties -- Skipped property '{0}' (already available)", kv.Key);
				}
			}
			s_log.Debug("InitializeProperties -- About to call base.InitializeProperties...");
			// Called after the bindings are filled so the base sees the complete collection.
			base.InitializeProperties();
			s_log.Debug("InitializeProperties -- Done");
		}

		///<summary>
		/// Execute WWF function of the activity.
		///</summary>
		protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
		{
			s_log.Debug("Execute -- Start");

			Type screenType = ScreenType;
			// A missing screen type fails the activity before any parameter work or service call.
			if (screenType == null)
				throw new FensanixException(FensanixErrors.UnrecognizedScreenType(s_log));

			//Prepare input parameters
			List<Parameter> inputParameters = new List<Parameter>();
			foreach (WorkflowParameterBinding pb in ParameterBindings)
			{
				object value = null;
				// A bound value is read through the binding at run time; otherwise the literal
				// value stored in the binding is used.
				if (pb.IsBindingSet(WorkflowParameterBinding.ValueProperty))
				{
					value = pb.GetValue(WorkflowParameterBinding.ValueProperty);
					s_log.DebugFormat("Execute -- Parameter {0} -- Bound -- Value: {1}", pb.ParameterName, value);
				}
				else
				{
					value = pb.Value;
					s_log.DebugFormat("Execute -- Parameter {0} -- Unbound -- Value: {1}", pb.ParameterName, value);
				}

				// Passing null as the service provider works because the lookup uses only the
				// activity's own screen type.
				Type parameterType = GetPropertyType(null, pb.ParameterName);
				// A binding with no matching screen property is logged and left out of the
				// parameters sent to the screen rather than failing the activity.
				if (parameterType == null)
				{    /* Fensanix.Foundation.Messages.Parameter does not have a setter for type, so... */
					s_log.WarnFormat("Execute -- Failed to determine type of dynamic property '{0}'", pb.ParameterName);
				}
				else
				{
					Parameter parameter = new Parameter(pb.ParameterName, parameterType);
					parameter.Value = value;
					inputParameters.Add(parameter);
				}
			}

			//Call service
			ISlimScreenWwfService service = executionContext.GetService<ISlimScreenWwfService>();
			// The service must be registered with the workflow runtime; without it the activity
			// throws instead of silently showing nothing.
			if (service == null)
				throw new FensanixException(Fensanix.Foundation.Wwf.FensanixErrors.ExpectedServiceNotAvailable(s_log, typeof(ISlimScreenWwfService)));

			s_log.Debug("Execute -- About to call ISlimScreenWwfService.ShowScreen");
			// A null culture is passed on unchanged.
			service.ShowScreen(screenType, ScreenCultureInfo, inputParameters.AsReadOnly());
			s_log.Debug("Execute -- Done -- ISlimScreenWwfService.ShowScreen called");

			// The activity completes as soon as the show request is handed off; it does not wait
			// for a screen reply.
			return ActivityExecutionStatus.Closed;
			//Note: throwing of exceptions should be handled by the exception handling mechanism in WF
		}

		/// <summary>
		/// Shared by the designer and by run-time lookups; properties come only from screen-type
		/// members carrying ScreenInitializationAttribute.
		/// </summary>
		internal void GetPropertyDescriptors(IDictionary properties)
		{
			s_log.Debug("GetPropertyDescriptors -- Start");

			Type screenType = ScreenType;
			if (screenType == null)
			{         /* this is perfectly OK use case for designer */
				s_log.Debug("GetPropertyDescriptors -- No screen type set, nothing to do -- Done");
				return;
			}

			//Look for initialization parameter "attributes" (denoted by ScreenInitializationAttribute)
			Collection<PropertyInfo> initializationParameterPropertyInfos = Fensanix.Foundation.Reflection.ReflectionHelper.GetPropertiesWithAttribute(screenType, typeof(ScreenInitializationAttribute));
			if (initializationParameterPropertyInfos.Count == 0)
			{
				s_log.DebugFormat("GetPropertyDescriptors -- Found no initialization properties for type {0} -- Done", screenType.FullName);
				return;
			}

			//Generate property descriptors
			foreach (PropertyInfo propertyInfo in initializationParameterPropertyInfos)
			{
				DynamicWorkflowPropertyDescriptor descriptor = new DynamicWorkflowPropertyDescriptor(GetType(), propertyInfo.Name, propertyInfo.PropertyType);
				// Dictionary Add throws on a duplicate name, so the properties found on the screen
				// type must have unique names.
				properties.Add(propertyInfo.Name, descriptor);
				s_log.DebugFormat("GetPropertyDescriptors -- Added dynamic property '{0}', type is '{1}'", propertyInfo.Name, propertyInfo.PropertyType.FullName);
			}
		}
	}
}
