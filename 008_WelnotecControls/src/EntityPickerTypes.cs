using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Tree;

namespace Welnotec.Controls
{
    /// <summary>
    /// This class knows how to generate information about a specific type of entity for the
    /// entity picker dialog.  This must be implemented per entity type to be supported
    /// </summary>
    public interface IEntityPickerModel
    {
        /// <summary>
        /// This returns the root node that is going to be used for navigating the entities
        /// </summary>
        ISilverNodeModel RootNavigationNode { get; }

        /// <summary>
        /// This will take the current value from a binding, and provide a string with
        /// the Name property of that entity
        /// </summary>
        /// <param name="value">The bound value to look at</param>
        /// <returns>The name of this entity</returns>
        string GetLabelFromValue(object value);

        /// <summary>
        /// This will take the current value from a binding, and provide a string with the Id
        /// property of that entity
        /// </summary>
        /// <param name="value">The bound value to look at</param>
        /// <returns>The Id of this entity</returns>
        string GetEntityIdFromValue(object value);

        /// <summary>
        /// This will take a value from the picker dialog, and provide the value back that would
        /// go into the binding
        /// </summary>
        /// <param name="item">The item picked by the user</param>
        /// <returns>An object that should be assigned back to the binding</returns>
        object GetValueFromPickedItem(EntityPickerItem item);
    }

    /// <summary>
    /// This interface maintains the contract between the dialog, and the picker UI.
    /// Currently there are 2 primary implementations that you can use:
    /// 1) SimpleEntityPickerDialog -> this is the basic 1 Datatype only dialog that we we have had since before 4.0
    /// 2) DecisionsEntityPickerDialog -> this is the multiple source dialog with allows you to select from different
    /// Datatypes, UI flows, and Event Handlers
    /// </summary>
    public interface IEntityPickerDialog
    {
        /// <summary>
        /// This method is called when dialog is accepted, and it will provide the Id of a Datatype
        /// </summary>
        /// <returns>The Id of the picked entity</returns>
        string GetPickedEntityId();

        /// <summary>
        /// This method is called when dialog is accepted, and it will provide the Name of a Datatype
        /// </summary>
        /// <returns>The Name of the picked entity</returns>
        string GetPickedEntityName();

        /// <summary>
        /// This returns the EntityPickerItem that was selected
        /// </summary>
        /// <returns>The picked item</returns>
        EntityPickerItem PickedItem { get; }
    }

    /// <summary>
    /// This interface exposes a read-only property that returns the metadata to be used
    /// in populating the picker controls
    /// </summary>
    public interface IEntityPickerItemModel
    {
        /// <summary>
        /// This read-only property returns the current real data for the picker item
        /// </summary>
        EntityPickerItem PickerItem { get; }
    }
}
