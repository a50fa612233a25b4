/*
 * Supplies the SilverTree used as the component inspector.
 */
using NorbeTix.UI.Controls.Timber;

namespace Welnotec.Designers.Common.Sidebar
{
    internal interface IComponentInspectorTreeProvider
    {
        SilverTree ComponentInspector { get; }
    }
}
