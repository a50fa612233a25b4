/*
 * Lists the chrome display modes, each tagged with a readable label through a Description
 * attribute.
 */
using System.ComponentModel;

namespace Welnotec.Core
{
    public enum ChromeSetting
    {
        /// <summary>
        /// Values are numbered from zero in declaration order, so Off is 0, and inserting or
        /// reordering members shifts their numbers.
        /// </summary>
        [Description("Off")]
        Off, 
        [Description("Small")]
        Small,
        [Description("Top Bar Only")]
        TopBarOnly, 
        [Description("Top Bar - Folder Tree Collapsed")]
        TopBarFolderTreeCollapsed,
        [Description("No Top Bar - Has Folder Tree")]
        NoTopBarHasFolderTree,
        [Description("No Top Bar - Folder Tree Collapsed")]
        NoTopBarFolderTreeCollapsed
    }
}
