/*
 * Registers an attached boolean flag, false by default, that any DependencyObject can carry, with
 * static get and set accessors; Extensions.SetValueNoCallback sets it around a SetValue call and
 * Extensions.AreHandlersSuspended reads it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DecisionsFramework;
using DecisionsFramework.Utilities;
using System.Linq.Expressions;


namespace NorbeTix.UI
{
	public class ExtensionProperties : DependencyObject
	{
		// This controls whether to process Checked/Unchecked events
		public static void SetAreHandlersSuspended(DependencyObject obj, bool value)
		{
			obj.SetValue(AreHandlersSuspended, value);
		}
		public static bool GetAreHandlersSuspended(DependencyObject obj)
		{
			// The unboxing cast holds because the property is registered as bool with a bool
			// default.
			return (bool) obj.GetValue(AreHandlersSuspended);
		}
		public static readonly DependencyProperty AreHandlersSuspended = DependencyProperty.RegisterAttached("AreHandlersSuspended",
										typeof(bool), typeof(ExtensionProperties), new PropertyMetadata(false));
	}
}
