using NorbeTix.UI;
using System.Windows;

namespace NorbeTix.UI
{
	public static class Extensions
	{
		/// <summary>
		/// The item and everything below it, depth first (children before later siblings).
		/// </summary>
		public static System.Collections.Generic.IEnumerable<T> ExpandHierarchy<T>(this T root, System.Func<T, System.Collections.Generic.IEnumerable<T>> children)
		{
			if (root == null)
				yield break;
			System.Collections.Generic.Stack<T> pending = new System.Collections.Generic.Stack<T>();
			pending.Push(root);
			while (pending.Count > 0)
			{
				T item = pending.Pop();
				yield return item;
				System.Collections.Generic.IEnumerable<T> below = children(item);
				if (below == null)
					continue;
				foreach (T child in System.Linq.Enumerable.Reverse(System.Linq.Enumerable.ToArray(below)))
				{
					if (child != null)
						pending.Push(child);
				}
			}
		}

		/// <summary>
		/// Removes the items that match; returns how many were removed.
		/// </summary>
		public static int RemoveAll(this System.Windows.Controls.ItemCollection items, System.Func<object, bool> match)
		{
			object[] removed = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(System.Linq.Enumerable.Cast<object>(items), match));
			foreach (object item in removed)
				items.Remove(item);
			return removed.Length;
		}

		// Check whether to process Checked and Unchecked events
		public static bool AreHandlersSuspended(this DependencyObject obj)
		{
			// Handlers call this and return early when it is true.
			return ExtensionProperties.GetAreHandlersSuspended(obj);
		}

		// Set Value but skip Checked/Unchecked event handlers
		public static void SetValueNoCallback(this DependencyObject obj, DependencyProperty property, object value)
		{
			// The flag is set before the value so that change handlers raised during SetValue see
			// it.
			ExtensionProperties.SetAreHandlersSuspended(obj, true);
			try
			{
				obj.SetValue(property, value);
			}
			finally
			{
				// The flag is always reset, even on an exception, so handlers are not left
				// suspended. It is not a counter, so nested calls clear it early.
				ExtensionProperties.SetAreHandlersSuspended(obj, false);
			}
		}
	}
}
