/*
 * Renders a report picker from a template parsed in code: a read-only name box, a toggle button
 * and a popup holding a TreeReportSelectionDialog with its own tree. The popup's IsOpen is bound
 * two-way to the toggle's IsChecked, so opening or closing either one moves the other, and a click
 * outside closes both. The template parts are found in OnApplyTemplate; until then the fields stay
 * null and every method that uses them skips that step. Each time the popup opens, the tree is
 * built if needed and the drop-down is sized.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using NorbeTix.UI.Controls;
using Welnotec.Components.Page.ReportViewer.Controls;

namespace Welnotec.Components.Page.ReportViewer
{
    /// <summary>
    /// Report picker shown as a box with the selected report's name and a drop-down button that
    /// opens the report tree (TreeReportSelectionDialog) below it. Picking a report closes the
    /// drop-down and raises ReportSelected.
    /// </summary>
    public class HybridReportLookup : TreeReportSelector, IClosable
    {
        /// <summary>
        /// Part names must match the names looked up in OnApplyTemplate; a renamed part is read as
        /// null and its feature silently stops working.
        /// </summary>
        private const string LookupTemplate =
            "<ControlTemplate TargetType=\"ContentControl\" xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" " +
            "xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\" " +
            "xmlns:rv=\"clr-namespace:Welnotec.Components.Page.ReportViewer;assembly=Welnotec.Components.Page\" " +
            "xmlns:t=\"clr-namespace:NorbeTix.UI.Controls.Timber;assembly=Decisions.SL.UI\">" +
            "<Grid><Grid.ColumnDefinitions><ColumnDefinition Width=\"*\" /><ColumnDefinition Width=\"Auto\" /></Grid.ColumnDefinitions>" +
            "<TextBox x:Name=\"PART_Name\" IsReadOnly=\"True\" />" +
            "<ToggleButton x:Name=\"PART_DropDown\" Grid.Column=\"1\" Content=\"v\" MinWidth=\"20\" />" +
            "<Popup x:Name=\"PART_Popup\" Placement=\"Bottom\" StaysOpen=\"False\" PlacementTarget=\"{Binding ElementName=PART_Name}\" " +
            "IsOpen=\"{Binding IsChecked, ElementName=PART_DropDown, Mode=TwoWay}\">" +
            "<rv:TreeReportSelectionDialog x:Name=\"TreeSelectionDialog\"><rv:TreeReportSelectionDialog.Template>" +
            "<ControlTemplate TargetType=\"rv:TreeReportSelectionDialog\"><Border BorderThickness=\"1\" BorderBrush=\"Gray\" Background=\"White\">" +
            "<t:SilverTree x:Name=\"PART_Tree\" MinHeight=\"200\" MaxHeight=\"400\" /></Border></ControlTemplate>" +
            "</rv:TreeReportSelectionDialog.Template></rv:TreeReportSelectionDialog></Popup></Grid></ControlTemplate>";

        private TextBox nameBox;
        private Popup popup;
        private TreeReportSelectionDialog dialog;

        public HybridReportLookup()
        {
            Template = (ControlTemplate)XamlReader.Parse(LookupTemplate);
            // Keeps the name box showing the report just picked.
            ReportSelected += (sender, e) => ShowName();
        }

        /// <summary>
        /// When set, the drop-down is at least as wide as the box.
        /// </summary>
        public bool MakeSameWidth { get; set; }

        public double DialogWidth { get; set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Each part is read with as, so a missing or mistyped part becomes null instead of
            // throwing.
            nameBox = GetTemplateChild("PART_Name") as TextBox;
            popup = GetTemplateChild("PART_Popup") as Popup;
            dialog = GetTemplateChild("TreeSelectionDialog") as TreeReportSelectionDialog;
            if (popup != null)
            {
                // Removing first keeps a second template application from subscribing the handler
                // twice to the same popup.
                popup.Opened -= OnPopupOpened;
                popup.Opened += OnPopupOpened;
            }
            // Calls to ShowName made before the template existed did nothing, so the current name
            // is written now.
            ShowName();
        }

        /// <summary>
        /// Builds the report tree; with showDialog the drop-down opens as well.
        /// </summary>
        public void Initialize(bool showDialog)
        {
            ((IReportSelector)this).Initialize();
            ShowName();
            // Opening the popup also checks the toggle through the binding and raises Opened,
            // which sizes the drop-down.
            if (showDialog && popup != null)
                popup.IsOpen = true;
        }

        void IClosable.Close()
        {
            Close();
            // Closing the popup also unchecks the drop-down button through the binding.
            if (popup != null)
                popup.IsOpen = false;
        }

        private void OnPopupOpened(object sender, EventArgs e)
        {
            if (dialog == null)
                return;
            // A host that never initialized the lookup (the matrix part) gets its tree built on the first open.
            if (dialog.Owner == null)
                ((IReportSelector)this).Initialize();
            // For example, with DialogWidth 150 and a box 250 wide the drop-down is 150, or 250
            // when MakeSameWidth is set; with DialogWidth 0 it takes the box's 250.
            double width = DialogWidth > 0 ? DialogWidth : ActualWidth;
            if (MakeSameWidth && ActualWidth > width)
                width = ActualWidth;
            dialog.Width = width;
            dialog.EnsureSelection();
        }

        protected override void OnSelectedReportNameChanged()
        {
            ShowName();
        }

        private void ShowName()
        {
            // Nothing is written until the template is applied; a null name clears the box.
            if (nameBox != null)
                nameBox.Text = SelectedReportName ?? string.Empty;
        }
    }
}
