using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;

namespace Fensanix.Foundation.Reflection
{
	public static class ReflectionHelper
	{
		/// <summary>
		/// Loads an assembly and, with loadReferences, every assembly it references that is not
		/// loaded yet.
		/// </summary>
		public static Assembly LoadAssembly(AssemblyName assemblyName, bool loadReferences)
		{
			Assembly assembly = Assembly.Load(assemblyName);
			if (loadReferences)
			{
				HashSet<string> loaded = new HashSet<string>();
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				{
					loaded.Add(a.FullName);
				}

				LoadReferences(assembly, loaded);
			}

			return assembly;
		}

		private static void LoadReferences(Assembly assembly, HashSet<string> loaded)
		{
			foreach (AssemblyName reference in assembly.GetReferencedAssemblies())
			{
				if (loaded.Add(reference.FullName))
				{
					LoadReferences(Assembly.Load(reference), loaded);
				}
			}
		}

		/// <summary>
		/// The properties of a type that carry the attribute; for an interface, those of the
		/// interfaces it inherits too.
		/// </summary>
		public static Collection<PropertyInfo> GetPropertiesWithAttribute(Type type, Type attributeType)
		{
			List<Type> types = new List<Type> { type };
			if (type.IsInterface)
			{
				types.AddRange(type.GetInterfaces());
			}

			Collection<PropertyInfo> result = new Collection<PropertyInfo>();
			foreach (Type t in types)
			{
				foreach (PropertyInfo property in t.GetProperties())
				{
					if (property.IsDefined(attributeType, true))
					{
						result.Add(property);
					}
				}
			}

			return result;
		}
	}
}
