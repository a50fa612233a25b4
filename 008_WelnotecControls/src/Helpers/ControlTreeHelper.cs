using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Welnotec.Controls.Helpers
{
	/// <summary>
	/// Helper class for the Visual Tree of UI elements
	/// </summary>
	public static class ControlTreeHelper
	{
		/// <summary>
		/// Determines whether the specified control is a descendant of the ancestor in the visual tree.
		/// </summary>
		/// <param name="parentControl">The ancestor.</param>
		/// <param name="childControl">The control to check.</param>
		/// <returns>
		///   <c>true</c> if the specified control is a descendant of the ancestor in the visual tree; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsInControlTree(this UIElement parentControl, UIElement childControl)
		{
			// An element never counts as its own descendant, and a null child gives false. The
			// loop walks visual parents up to the ancestor or the root.
			if (childControl != null && childControl != parentControl)
			{
				DependencyObject Parent = childControl;

				do
				{
					Parent = VisualTreeHelper.GetParent(Parent);
				} while (Parent != null && Parent != parentControl);

				if (Parent == parentControl)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Finds down in tree.
		/// </summary>
		/// <param name="parent">The parent.</param>
		/// <param name="controlType">Type of the control.</param>
		public static FrameworkElement[] FindDownInTree(this FrameworkElement parent, Type controlType)
		{
			List<FrameworkElement> lstElem = new List<FrameworkElement>();
			FindDownInTree(lstElem, parent, controlType);

			// Returns null, not an empty array, when nothing matches, so callers must check for
			// null.
			if (lstElem.Count > 0)
				return lstElem.ToArray();
			return null;
		}

		/// <summary>
		/// Finds down in tree.
		/// </summary>
		/// <param name="lstElem">The elements.</param>
		/// <param name="parent">The parent.</param>
		/// <param name="controlType">Type of the control.</param>
		private static void FindDownInTree(List<FrameworkElement> lstElem, DependencyObject parent, Type controlType)
		{
			int count = VisualTreeHelper.GetChildrenCount(parent);
			for (int i = 0; i < count; i++)
			{
				DependencyObject childObject = VisualTreeHelper.GetChild(parent, i);

				// Matched elements are still searched, so nested matches are included in
				// depth-first order.
				if (controlType.IsInstanceOfType(childObject))
				{
					lstElem.Add(childObject as FrameworkElement);
				}

				if (childObject != null)
				{
					FindDownInTree(lstElem, childObject, controlType);
				}
			}
		}

		/// <summary>
		/// Finds up in tree.
		/// </summary>
		/// <param name="parent">The parent.</param>
		/// <param name="controlType">Type of the control.</param>
		public static FrameworkElement[] FindUpInTree(DependencyObject parent, Type controlType)
		{
			List<FrameworkElement> lst = new List<FrameworkElement>();
			FindUpInTree(lst, parent, controlType);

			if (lst.Count > 0)
				return lst.ToArray();
			return null;
		}

		/// <summary>
		/// Finds up in tree.
		/// </summary>
		/// <param name="lst">The elements.</param>
		/// <param name="parent">The parent.</param>
		/// <param name="controlType">Type of the control.</param>
		private static void FindUpInTree(List<FrameworkElement> lst, DependencyObject parent, Type controlType)
		{
			// The starting element itself is included if it matches. Results run from nearest to
			// farthest.
			if (controlType.IsInstanceOfType(parent))
			{
				lst.Add(parent as FrameworkElement);
			}

			FrameworkElement element = parent as FrameworkElement;
			if (element != null)
			{
				// This walks logical parents, not visual ones like IsInControlTree, and stops at
				// the first parent that isn't a FrameworkElement.
				FrameworkElement Parent = element.Parent as FrameworkElement;
				// This guards against an element reporting itself as its parent, which would
				// recurse forever.
				if (Parent != null && Parent != element)
				{
					FindUpInTree(lst, Parent, controlType);
				}
			}
		}
	}
}
