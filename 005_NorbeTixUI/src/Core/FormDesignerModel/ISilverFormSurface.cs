using System;
using System.Collections.Generic;
using System.Windows;
using NorbeTix.UI.Core.FormDesignerModel;

namespace NorbeTix.UI.Core.FormDesignerModel
{
	/// <summary>
	/// ISilverFormSurface is surface of a form containing ISilverFormComponents
	/// </summary>
	public interface ISilverFormSurface : ISilverSurface
	{
		/// <summary>
		/// Adds a child component at the given point with the given offset. If the point is null, a default location is chosen (up to the implementor).
		/// </summary>
		/// <param name="child"></param>
		/// <param name="location">
		/// If provided, the location that the child should be relative to the panel with the offset, e.g.:
		/// panel.MapPoint(container, Point.Add(location, offset));
		/// </param>
		/// <param name="offset"></param>
		/// <returns></returns>
		bool AddChild(ISilverFormComponent child, Point location, Size offset);

		/// <summary>
		/// The event that gets raised when a form component belonging to this surface gets selected
		/// </summary>
		event SilverFormContainerEventHandler ComponentSelected;
		/// <summary>
		/// Raised for components added to or removed from anywhere on this surface.
		/// </summary>
		event SilverFormContainerEventHandler ComponentAdded;
		event SilverFormContainerEventHandler ComponentRemoved;

		/// <summary>
		/// Gets/sets the root container on this surface
		/// </summary>
		ISilverFormContainer RootContainer { get; set; }
		/// <summary>
		/// Raised after RootContainer is replaced.
		/// </summary>
		event EventHandler RootContainerChanged;

		/// <summary>
		/// Gets the environment state of the form
		/// </summary>
		SilverEnvironmentState EnvironmentState { get; }

		/// <summary>
		/// Gets the element registration id of the form
		/// </summary>
		string ElementRegistrationId { get; }
      	
		/// <summary>
		/// Filters the children using the specified verb
		/// </summary>
		/// <param name="verb"></param>
		/// <returns></returns>
        IEnumerable<ISilverFormComponent> FilterChildren(Predicate<ISilverFormComponent> verb);
		
		/// <summary>
		/// Custom validation rules defined on the form.
		/// </summary>
		Forms.FormCustomRule[] CustomRules
		{
			get;
		}

		/// <summary>
		/// Data flows defined on the form.
		/// </summary>
		Forms.FormDataFlow[] DataFlows
		{
			get;
		}
	}

}
