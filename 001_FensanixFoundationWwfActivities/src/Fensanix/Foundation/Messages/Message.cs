using System;
using System.Collections.ObjectModel;
using System.Reflection;

namespace Fensanix.Foundation.Messages
{
	/// <summary>
	/// A message between the host and a workflow: a name and its parameters.
	/// </summary>
	[Serializable]
	public class Message
	{
		private readonly string m_name;
		private readonly Collection<Parameter> m_parameters = new Collection<Parameter>();

		public Message(string name)
		{
			Validate.IsNotNullOrEmpty(name, "name");
			m_name = name;
		}

		public string Name
		{
			get { return m_name; }
		}

		public Collection<Parameter> Parameters
		{
			get { return m_parameters; }
		}

		/// <summary>
		/// The message a call of the interface's method makes: named after the method, with one
		/// parameter, without a value, per method parameter.
		/// </summary>
		public static Message FromInterfaceMethod(Type interfaceType, string methodName)
		{
			Validate.IsNotNull(interfaceType, "interfaceType");
			MethodInfo method = interfaceType.GetMethod(methodName);
			if (method == null)
			{
				throw new ArgumentException(interfaceType.FullName + " has no method '" + methodName + "'.", "methodName");
			}

			Message message = new Message(method.Name);
			foreach (ParameterInfo parameter in method.GetParameters())
			{
				message.Parameters.Add(new Parameter(parameter.Name, parameter.ParameterType));
			}

			return message;
		}
	}
}
