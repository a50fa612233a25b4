using System;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Utilities;

namespace NorbeTix.UI.Controls.PropertyGrid
{
	/// <summary>
	/// Editing list properties of a context.
	/// </summary>
	public static class ContextProviderExtenders
	{
		/// <summary>
		/// Adds a new item of the type named itemType at the end of the list property at path and
		/// returns the context that edits the new item. A provider that edits its own lists adds it
		/// (a null itemType there means the list's element type).
		/// </summary>
		public static IContextProvider AddValueAndCreateContext(this IContextProvider context, string[] path, string itemType)
		{
			if (context == null)
				throw new ArgumentNullException("context");
			if (context is IEditableContextProvider)
				return ((IEditableContextProvider)context).AddValueAndCreateContext(path, itemType);
			Type type = TypeUtilities.FindTypeByFullName(itemType);
			if (type == null)
				throw new ArgumentException("Unknown type " + itemType, "itemType");
			object item = Activator.CreateInstance(type);

			Array current = context.GetValue(path) as Array;
			Type elementType = current == null ? type : current.GetType().GetElementType();
			int count = current == null ? 0 : current.Length;
			Array items = Array.CreateInstance(elementType, count + 1);
			if (current != null)
				Array.Copy(current, items, count);
			items.SetValue(item, count);
			context.SetValue(path, items);
			return context.CreateContextForProperty(path, count);
		}
	}
}
