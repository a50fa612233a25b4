/*
 * Supplies the ContextEditor shown in the sidebar.
 */
using NorbeTix.UI.Controls.PropertyGrid;

namespace Welnotec.Designers.Common.Sidebar
{
    public interface IContextEditorProvider
    {
        ContextEditor ContextEditor { get; }
    }
}
