/*
 * Shows stored-procedure parameter definitions in a list and lets the user edit the selected one
 * in a property editor window. Assigning Parameters goes through SetList, which rebuilds both the
 * backing list and the ListBox rows. DisabledSetValue chooses read-only text rows or editable
 * InputProcedureParameter rows and hides the Edit button. Rows are built only in SetList, so
 * DisabledSetValue must be set before Parameters to affect them. Saving the editor window raises
 * OnSetValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.ServiceLayer.Actions.Common;
using NorbeTix.UI;
using DecisionsFramework.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Core;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Controls.Layers;
using System.Data;

namespace Welnotec.Editors.Controls
{
    public partial class ParametersProcedureControl : UserControl
    {
        private List<ProcedureParameterDefinition> parameters = new List<ProcedureParameterDefinition>();
        public ParametersProcedureControl()
        {
            InitializeComponent();
            lstParameters.SelectionChanged += new SelectionChangedEventHandler(list_SelectionChanged);
            bnEdit.IsEnabled = false;
        }

        public ProcedureParameterDefinition[] Parameters
        {
            get
            {
                // Returns a copy of the definitions last passed to SetList, not the editable row
                // objects.
                return parameters.ToArray();
            }
            set
            {
                SetList(value);
            }
        }

        private bool disabledSetValue = false;
        public bool DisabledSetValue
        {
            get => disabledSetValue;
            set
            {
                disabledSetValue = value;
                // Changing this only toggles the button; existing rows keep the form they were
                // built with.
                bnEdit.Visibility = !disabledSetValue ? Visibility.Visible : Visibility.Collapsed;
            }
        }


        public event EventHandler OnSetValue;

        public void InvokeOnSetValue(EventArgs e)
        {
            if (OnSetValue != null)
                OnSetValue(this, e);
        }

        private void OnEdit(Object sender, RoutedEventArgs e)
        {
            if (lstParameters.SelectedItem != null)
            {
                var provider = new ReflectionContextProvider(lstParameters.SelectedItem);
                var editor = new ContextEditor();
                // Supplies the editor with the InputProcedureParameter objects this control
                // provides.
                editor.AddProvidedObject<InputProcedureParameter>(this.GetProvidedStuff<InputProcedureParameter>());
                editor.EditorType = PropertyEditorType.Editor;
                editor.SetContextBuilder(new KnownContextBuilder(provider));
                var window = editor.ShowInWindow("Edit Value");
                window.Closed += (s, args) =>
                {
                    // Only a dialog closed with an explicit true result and a live context commits
                    // and raises OnSetValue.
                    if (window.DialogResult == null || window.DialogResult != true || editor.Context == null) return;
                    editor.Context.EditComplete(EditCompleteType.Save | EditCompleteType.Close);
                    this.InvokeOnSetValue(e);
                };
            }
        }

        public void SetList(ProcedureParameterDefinition[] parameterList)
        {
            // The old selection is captured before clearing so that it can be restored on the new
            // rows.
            int index = lstParameters.SelectedIndex;
            lstParameters.Items.Clear();
            parameters.Clear();
            // With an empty or null list, the control is left cleared and nothing is selected.
            if (parameterList == null || parameterList.Length == 0) return;
            parameters.AddRange(parameterList);
            if (parameterList != null && parameterList.Length > 0)
            {
                foreach (var item in parameterList)
                {
                    // Read-only mode shows a plain description string with direction, name,
                    // database type and .NET type.
                    if (disabledSetValue)
                        lstParameters.Items.Add($" {Enum.GetName(typeof(ParameterDirection), item.Direction)} {item.Name}; database type: { item.DBTypeName}; .Net type: { item.TypeName}");
                    else
                        lstParameters.Items.Add(new InputProcedureParameter(item));
                }
            }

            // Restores the old index when it is still in range and otherwise falls back to the
            // first row. For example, index 3 with 2 new rows becomes 0, and -1 becomes 0.
            lstParameters.SelectedIndex = index >= lstParameters.Items.Count ? 0 : index == -1 ? 0 : index;
        }

        private void list_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lstParameters != null && lstParameters.Items.Count > 0)
            {
                // Edit is enabled only while a row is selected.
                bnEdit.IsEnabled = lstParameters.SelectedIndex >= 0;
            }
            else
                bnEdit.IsEnabled = false;
        }
    }
}
