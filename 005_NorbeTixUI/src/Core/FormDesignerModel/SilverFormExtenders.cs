using System;
using System.Collections.Generic;
using System.Linq;

namespace NorbeTix.UI.Core.FormDesignerModel
{
	/// <summary>
	/// Helpers over form surfaces and components.
	/// </summary>
	public static class SilverFormExtenders
	{
		/// <summary>
		/// The components of the surface that are a T.
		/// </summary>
		public static IEnumerable<T> FilterChildren<T>(this ISilverFormSurface surface)
		{
			return surface.FilterChildren(c => c is T).Cast<T>();
		}

		/// <summary>
		/// The name a component gets by default: its own (ISilverFormCustomDefaultName), else its
		/// type's name without the "Silver" prefix.
		/// </summary>
		public static string GetDefaultName(this ISilverFormComponent component)
		{
			if (component == null)
				return null;
			ISilverFormCustomDefaultName custom = component as ISilverFormCustomDefaultName;
			if (custom != null)
				return custom.GetDefaultName();
			string name = component.GetType().Name;
			return name.StartsWith("Silver") && name.Length > "Silver".Length ? name.Substring("Silver".Length) : name;
		}
	}
}
