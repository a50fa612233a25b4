/*
 * Searches the visual tree breadth-first from a given element and returns the first descendant of
 * the requested type, so matches nearer the top win over deeper ones.
 */
using System.Collections.Generic;
using Welnotec.Designers.Common;
using System.Windows.Controls;
using Welnotec.Controls;
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.Controls;
using System.Windows;
using Core = NorbeTix.UI.Core;
using NorbeTix.UI.Tree;
using Welnotec.Components.Page;

namespace Welnotec.Designers.Common
{
	public static class Extenders
	{
		public static T FindChild<T>(this DependencyObject root) where T : DependencyObject
		{
			var queue = new Queue<DependencyObject>();
			queue.Enqueue(root);
			while (queue.Count > 0)
			{
				var parent = queue.Dequeue();
				for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent); i++)
				{
					var child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
					// The root itself is never tested; when no descendant matches, default(T),
					// which is null here, is returned.
					if (child is T) return (T)child;
					queue.Enqueue(child);
				}
			}
			return default(T);
		}
	}
}
