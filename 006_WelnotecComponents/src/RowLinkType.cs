/*
 * Chooses which grid columns carry row links; values are fixed explicitly, and Description
 * attributes hold each choice's display text.
 */
using System.ComponentModel;

namespace Welnotec.Components
{
    public enum RowLinkType
    {
        [Description("First Column")]
        FirstColumn = 0,
        [Description("Last Column")]
        LastColumn = 1,
        [Description("Each Column")]
        AllColumns = 2,
        [Description("Add Column")]
        LinkTextColumn = 3,
        [Description("No Link Column")]
        NonLinkColumn = 4
    }
}
