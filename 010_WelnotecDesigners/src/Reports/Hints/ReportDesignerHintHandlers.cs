using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DecisionsFramework.Design.Hints.Report;
using NorbeTix.UI.Controls.DataGrid;
using NorbeTix.UI.LocalServices;

namespace Welnotec.Designers.Reports.Hints
{
    /// <summary>
    /// Each handler shows its hint at the part of the report designer it tells about, and returns
    /// false (the hint stays unshown) when that part is not on screen.
    /// </summary>
    internal static class AddColumnHintHandler
    {
        internal static bool Handle(ReportDesigner designer, AddColumnHintData data)
        {
            return ReportHintTargets.Show(designer.designer.lnkQuickAddColumn, data);
        }
    }

    internal static class AddViewHintHandler
    {
        internal static bool Handle(ReportDesigner designer, AddViewHintData data)
        {
            return ReportHintTargets.Show(designer.designer.lnkAddView, data);
        }
    }

    internal static class ColumnHeaderHintHandler
    {
        /// <summary>Shown at the header of the hint's column, or at the first header when it names none.</summary>
        internal static bool Handle(ReportDesigner designer, ColumnHeaderHintData data)
        {
            var header = designer.designer.reportGrid.GetVisualDescendants()
                .OfType<DataGridColumnHeader>()
                .FirstOrDefault(h => h.Column != null && (data.FieldName == null || h.Column.GetColumnFieldName() == data.FieldName));
            return ReportHintTargets.Show(header, data);
        }
    }

    internal static class ReportHintTargets
    {
        internal static bool Show(FrameworkElement target, DecisionsFramework.Design.Hints.AbstractHintData data)
        {
            if (target == null || target.Visibility != Visibility.Visible)
                return false;
            LocalServicesHelper.HintService.ShowHint(target, data);
            return true;
        }
    }
}
