/*
 * Two steps of the matrix wizard share one MatrixWizardContext, which holds both the user's
 * choices and the callbacks that act on the matrix. FieldPickerStep loads the field list, and the
 * dimension list for each selected field, on background threads and hands each answer back to the
 * UI thread with SilverDispatcher.Send. Its Add button is valid only when both a field and a
 * dimension are picked. HiddenListStep builds one check box per hidden value. On Restore it passes
 * each checked value's dimension to the row or column callback, chosen by that value's own
 * IsRowValue flag.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.Design.Report.Matrix;
using DecisionsFramework.SL;
using NorbeTix.UI.Controls.MiniWizard;

namespace Welnotec.Components.Page.Matrix
{
    /// <summary>
    /// Wizard step that adds a row or column (context.IsRow) to the matrix: the user picks a report
    /// field, then one of the kinds of dimension the server offers for the field's type
    /// (DimensionContextId); "Add" hands both to context.AddDimensionHandler.
    /// </summary>
    public class FieldPickerStep : ContentStepBase
    {
        private readonly MatrixWizardContext context;
        private readonly ListBox fieldList = new ListBox { DisplayMemberPath = "DisplayName", MaxHeight = 250 };
        private readonly ListBox dimensionList = new ListBox { DisplayMemberPath = "Name", MaxHeight = 150 };

        public FieldPickerStep(MatrixWizardContext context)
        {
            this.context = context;
            NextStepButtons = new[] { "Add" };
            // An empty array keeps the list bound to something until fields arrive.
            fieldList.ItemsSource = context.Fields ?? new ReportFieldInfo[0];
            // Fields are fetched only when the context holds none. The result is written back into
            // the context on the UI thread, so a later step built on the same context reuses it.
            if (context.Fields == null && context.FieldInitializer != null)
                SilverDispatcher.StartSafeThread(() =>
                {
                    ReportFieldInfo[] fields = context.FieldInitializer();
                    SilverDispatcher.Send(() => { context.Fields = fields; fieldList.ItemsSource = fields ?? new ReportFieldInfo[0]; });
                });
            dimensionList.ItemsSource = context.Dimensions ?? new AbstractDimension[0];
            // LoadDimensions clears the dimension choice before validity is rechecked, so Add can
            // never pair a new field with the previous field's dimension.
            fieldList.SelectionChanged += (s, e) => { context.SelectedField = fieldList.SelectedItem as ReportFieldInfo; LoadDimensions(); UpdateIsValid(); };
            dimensionList.SelectionChanged += (s, e) => { context.SelectedDimension = dimensionList.SelectedItem as AbstractDimension; UpdateIsValid(); };
            StackPanel panel = new StackPanel();
            panel.Children.Add(new TextBlock { Text = context.IsRow ? "Add Row: field" : "Add Column: field" });
            panel.Children.Add(fieldList);
            panel.Children.Add(new TextBlock { Text = "Dimension" });
            panel.Children.Add(dimensionList);
            Content = panel;
        }

        private void LoadDimensions()
        {
            // Dimension kinds are keyed by the full name of the field's native type; a DateTime
            // field gives "System.DateTime". A field without a type gives null, and then no load
            // starts.
            var type = context.SelectedField == null || context.SelectedField.DecisionsType == null ? null : context.SelectedField.DecisionsType.GetNativeType();
            context.DimensionContextId = type == null ? null : type.FullName;
            context.SelectedDimension = null;
            string contextId = context.DimensionContextId;
            // With an initializer the old list is cleared at once, so the previous field's
            // dimensions are not shown while the new ones load. Without one, the context's fixed
            // Dimensions stay.
            if (context.DimensionInitializer != null)
                context.Dimensions = null;
            dimensionList.ItemsSource = context.Dimensions ?? new AbstractDimension[0];
            if (context.DimensionInitializer == null || contextId == null)
                return;
            SilverDispatcher.StartSafeThread(() =>
            {
                // contextId is a local copy, so both the background call and the check below use
                // the id of the field that was picked when the load started.
                AbstractDimension[] dimensions = context.DimensionInitializer(contextId);
                SilverDispatcher.Send(() =>
                {
                    // An answer for a field the user has since left is dropped.
                    if (context.DimensionContextId != contextId) return;
                    context.Dimensions = dimensions;
                    dimensionList.ItemsSource = dimensions ?? new AbstractDimension[0];
                });
            });
        }

        private void UpdateIsValid()
        {
            IsValid = context.SelectedField != null && context.SelectedDimension != null;
        }

        public override void Submit(string button)
        {
            // When the selection is incomplete or no handler is set, nothing is added and the step
            // does not complete.
            if (!IsValid || context.AddDimensionHandler == null)
                return;
            context.AddDimensionHandler(context.SelectedDimension, context.SelectedField.FieldName, context.IsRow);
            InvokeCompleted(button);
        }
    }

    /// <summary>
    /// Wizard step that lists the hidden row values (context.IsRow) or hidden column values and shows
    /// again the ones the user checks, through context.ShowRowDataDimension / ShowColumnDataDimension.
    /// </summary>
    public class HiddenListStep : ContentStepBase
    {
        private readonly MatrixWizardContext context;
        private readonly List<KeyValuePair<CheckBox, HiddenMatrixValue>> checks = new List<KeyValuePair<CheckBox, HiddenMatrixValue>>();

        public HiddenListStep(MatrixWizardContext context)
        {
            this.context = context;
            NextStepButtons = new[] { "Restore" };
            StackPanel panel = new StackPanel();
            // IsRow picks which hidden list is shown, and a null list shows no boxes. Values
            // without a DataDimension are skipped, because they have no name to show and no
            // dimension to restore.
            IEnumerable<HiddenMatrixValue> hidden = (context.IsRow ? context.RowHiddenVaues : context.ColumnsHiddenVaues) ?? new List<HiddenMatrixValue>();
            foreach (HiddenMatrixValue value in hidden.Where(v => v.DataDimension != null))
            {
                CheckBox check = new CheckBox { Content = value.DataDimension.Name };
                check.Checked += (s, e) => IsValid = true;
                // Unchecking scans every box again, so Restore stays enabled while any other box
                // is still checked.
                check.Unchecked += (s, e) => IsValid = checks.Any(c => c.Key.IsChecked == true);
                checks.Add(new KeyValuePair<CheckBox, HiddenMatrixValue>(check, value));
                panel.Children.Add(check);
            }
            Content = panel;
        }

        public override void Submit(string button)
        {
            foreach (KeyValuePair<CheckBox, HiddenMatrixValue> check in checks.Where(c => c.Key.IsChecked == true))
            {
                // Each value is restored by its own IsRowValue, not by context.IsRow. When the
                // matching callback is missing, that value is passed over.
                if (check.Value.IsRowValue)
                {
                    if (context.ShowRowDataDimension != null) context.ShowRowDataDimension(check.Value.DataDimension);
                }
                else if (context.ShowColumnDataDimension != null)
                    context.ShowColumnDataDimension(check.Value.DataDimension);
            }
            // The step completes after the loop even when no callback ran.
            InvokeCompleted(button);
        }
    }
}
