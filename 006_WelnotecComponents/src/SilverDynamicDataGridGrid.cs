/*
 * Report grid view that ignores Ctrl and Shift key presses when multiple selection is off, so
 * those keys never reach the base key handling; item selection is left entirely to the base class.
 */
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI;
using System.Windows.Browser;
using Welnotec.Controls;
using Welnotec.Core;
using DecisionsFramework.Design.Report;
using System.Windows.Input;
using Welnotec.Controls.ReportDesigner;

namespace Welnotec.Components	
{
    public sealed class SilverDynamicDataGridGrid : ReportGridView
    {
        protected override void HandleKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            if ((e.Key == System.Windows.Input.Key.Ctrl || e.Key == System.Windows.Input.Key.Shift) && !AllowMultipleSelection)
                return;

            base.HandleKeyDown(e);
        }

        protected override void HandleItemsSelection()
        {
            base.HandleItemsSelection();
        }
    }
}
