/*
 * Event data holding the context provider that was created; the constructor stores it and only
 * this class can change it afterward.
 */
namespace NorbeTix.UI.Controls.PropertyGrid {
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Ink;
	using System.Windows.Media.Animation;
	using DecisionsFramework;
	using DecisionsFramework.Design.Properties;
	using NorbeTix.UI.Core;

	public class ContextCreatedEventArgs {
		public ContextCreatedEventArgs(IContextProvider context) {
			this.Context = context;
		}

		public IContextProvider Context { get; private set; }
	}
}
