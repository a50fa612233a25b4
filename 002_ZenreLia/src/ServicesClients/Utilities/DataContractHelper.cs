/*
 * Collects, by reflection, the types reachable from a root type through data-contract metadata:
 * known-type attributes or their provider method, a base type marked with DataContractAttribute,
 * and public instance properties and fields marked with DataMemberAttribute. The public
 * ParseKnownTypes creates one HashSet and the private overload recurses into it. That set both
 * holds the result and stops repeat visits, so cyclic type graphs end. Generic types are walked
 * only through their type arguments, and array types are reduced to their element type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace ZenreLia.ServicesClients.Utilities
{
	public class DataContractHelper
	{
		public static bool HasDataContractAttribute(Type type)
		{
			if(type == null)
				throw new ArgumentNullException("type");
			// Passing false means only an attribute declared on this exact type counts, not one on
			// a base class.
			return type.GetCustomAttributes(typeof(DataContractAttribute), false).Length > 0;
		}
		
		public static Type[] ParseKnownTypes(Type type)
		{
			if(type == null)
				throw new ArgumentNullException("type");
			
			// The set holds each type once, so the array returned below has no duplicates, and its
			// order follows HashSet enumeration.
			HashSet<Type> result = new HashSet<Type>();
			
			ParseKnownTypes(type, result);
			
			return result.ToArray();
		}
		
		/// <summary>
		/// Example: for a contract class Order with a DataMember of type List&lt;Item&gt;, Order is
		/// added, List&lt;Item&gt; is generic and not added, and Item is walked and added.
		/// </summary>
		static void ParseKnownTypes(Type type, HashSet<Type> result)
		{
			// Generic types are not added, but their type arguments are walked.
			if(type.IsGenericType)
			{
				foreach(Type argument in type.GetGenericArguments())
				{
					// Only one level of array is removed, so Item[] becomes Item.
					Type argumentToCheck = argument.IsArray ? argument.GetElementType() : argument;
					// Open generic parameters such as T have no members to follow, so they are
					// skipped.
					if(!argumentToCheck.IsGenericParameter && argumentToCheck != typeof(object) && !result.Contains(argumentToCheck))
						ParseKnownTypes(argumentToCheck, result);
				}
				return;
			}
			
			// The type is added before its members are walked, so a type that refers back to
			// itself finds itself in the set and stops.
			result.Add(type);
			// Enums have no known types or data members to follow.
			if(type.IsEnum)
				return;
			
			KnownTypeAttribute[] attributes = (KnownTypeAttribute[])type.GetCustomAttributes(typeof(KnownTypeAttribute), false);
			
			// A single attribute naming a provider method is handled here; with several
			// attributes, any that carry only a method name have a null Type and are passed over
			// below.
			if(attributes.Length == 1 && string.IsNullOrEmpty(attributes[0].MethodName) == false)
			{
				// Public and non-public static provider methods are both found.
				MethodInfo method = type.GetMethod(attributes[0].MethodName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
				if(method != null && method.IsStatic)
				{
					// The provider is invoked with no arguments, so it must be a parameterless
					// static method.
					object value = method.Invoke(null, new object[]{});
					// A provider result that is not an IEnumerable<Type> is ignored.
					if(value != null && value is IEnumerable<Type>)
					{
						foreach(Type subType in (IEnumerable<Type>)value)
						{
							Type subTypeToCheck = subType.IsArray ? subType.GetElementType() : subType;
							// A type that is still an array after one level is removed, such as
							// Item[][], is not walked.
							if(subTypeToCheck.IsArray)
							{
							}
							else
							{
								if(subTypeToCheck == typeof(object))
								{
									continue;
								}
								
								if(!result.Contains(subTypeToCheck))
									ParseKnownTypes(subTypeToCheck, result);
							}
						}
					}
				}
			}
			else if(attributes.Length > 0)
			{
				foreach(KnownTypeAttribute a in attributes)
				{
					if(a.Type == null)
					{

					}
					else
					{
						Type subTypeToCheck = a.Type.IsArray ? a.Type.GetElementType() : a.Type;

						if(subTypeToCheck == typeof(object))
						{
							continue;
						}
						
						if(!result.Contains(subTypeToCheck))
							ParseKnownTypes(subTypeToCheck, result);
					}
				}
			}
			
			// The base type is followed only when it carries DataContractAttribute directly.
			if(type.BaseType != null && type.BaseType != typeof(Object) && (type.BaseType.GetCustomAttributes(typeof(DataContractAttribute), false)).Length > 0 && result.Contains(type.BaseType) == false)
			{
				ParseKnownTypes(type.BaseType, result);
			}
			
			foreach(PropertyInfo pi in type.GetProperties(BindingFlags.Instance | BindingFlags.Public |  BindingFlags.GetProperty | BindingFlags.SetProperty))
			{
				if(pi.GetCustomAttributes(typeof(DataMemberAttribute), false).Length > 0 && pi.PropertyType != typeof(object))
				{
					Type subTypeToCheck = pi.PropertyType.IsArray ? pi.PropertyType.GetElementType() : pi.PropertyType;

					if(!result.Contains(subTypeToCheck))
						ParseKnownTypes(subTypeToCheck, result);		
				}
			}
			
			// Only public instance fields are scanned, so a non-public field marked DataMember is
			// not followed.
			foreach(FieldInfo fi in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if(fi.GetCustomAttributes(typeof(DataMemberAttribute), false).Length > 0 && fi.FieldType != typeof(object))
				{
					Type subTypeToCheck = fi.FieldType.IsArray ? fi.FieldType.GetElementType() : fi.FieldType;
					if(!result.Contains(subTypeToCheck))
						ParseKnownTypes(subTypeToCheck, result);
				}
			}
		}
	}
}
