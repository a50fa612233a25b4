using System;
using System.Windows;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Contexts;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI.Actions;
using DecisionsFramework;

namespace NorbeTix.UI.Core
{
	/// <summary>
	/// The context popup handler
	/// </summary>
	/// <param name="editor"></param>
	/// <param name="args"></param>
	public delegate void ContextPopupHandler(IPropertyEditor editor, ContextPopupArgs args);

	/// <summary>
	/// Handles the display and functionality of a property in the property grid
	/// </summary>
	public interface IPropertyEditor : IEditor
	{
		/// <summary>
		/// Gets the placement of the property label (this determines the layout that the editor host uses to position the editor
		/// </summary>
		PropertyEditorLabelPlacement LabelPlacement { get; }

		/// <summary>
		/// Binds the editor to its property through the provider and the node information.
		/// </summary>
		void Initialize(IContextProvider provider, PropertyNodeInformation information);

		/// <summary>
		/// The invalid reasons list, or null if there are no issues
		/// </summary>
		ValidationIssue[] InvalidReasons { get; }

		/// <summary>
		/// Gets called when the invalid reasons have changed
		/// </summary>
		event EventHandler InvalidReasonsChanged;
		/// <summary>
		/// Help text for the property.
		/// </summary>
		string HelpMessage { get; set; }

		/// <summary>
		/// Raised when the editor asks for a context popup. The host reports the result through
		/// ContextPopupClosed.
		/// </summary>
		event ContextPopupHandler ContextPopup;

		/// <summary>
		/// Tells the editor whether the popup was confirmed, and passes the popup's context.
		/// </summary>
		void ContextPopupClosed(bool confirmed, IContextProvider context);

		/// <summary>
		/// Focus is applied once the editor has loaded, not at the time of the call.
		/// </summary>
		void FocusWhenLoaded();
	}
}
