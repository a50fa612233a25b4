using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace NorbeTix.UI.Core.FormDesignerModel
{
	/// <summary>
	/// Event handler for silver form container events
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="args"></param>
	public delegate void SilverFormContainerEventHandler(ISilverFormContainer sender, SilverFormContainerEventArgs args);

	/// <summary>
	/// Represents a form component that can contain form components
	/// </summary>
	public interface ISilverFormContainer : ISilverFormComponent
	{
		/// <summary>
		/// Adds a child component at the specified coordinates with the specified offset
		/// </summary>
		/// <param name="child"></param>
		/// <param name="location"></param>
		/// <param name="offset"></param>
		bool AddChild(ISilverFormComponent child, GlobalPoint location, Point offset);

		/// <summary>
		/// Removes a child component
		/// </summary>
		/// <param name="child"></param>
		void RemoveChild(ISilverFormComponent child);

		/// <summary>
		/// Gets all the components in this container
		/// </summary>
		IEnumerable<ISilverFormComponent> Children { get; }

		/// <summary>
		/// Shows a hover feedback from dragging and dropping for the component at the given location
		/// </summary>
		/// <param name="component"></param>
		/// <param name="location"></param>
		/// <param name="offset"></param>
		/// <returns></returns>
		bool ShowHoverFeedback(ISilverFormComponent component, GlobalPoint location, Point offset);

		/// <summary>
		/// Hides the current hover feedback
		/// </summary>
		void HideHoverFeedback();

		/// <summary>
		/// Raised after a child is added or removed.
		/// </summary>
		event SilverFormContainerEventHandler ComponentAdded;

		event SilverFormContainerEventHandler ComponentRemoved;

		/// <summary>
		/// Returns information that describes the given child.
		/// </summary>
		string GetChildInformation(ISilverFormComponent child);

		/// <summary>
		/// Paste should only be called while CanPaste is true.
		/// </summary>
		bool CanPaste { get; }

		void Paste(ISilverFormComponent component);
	}
}
