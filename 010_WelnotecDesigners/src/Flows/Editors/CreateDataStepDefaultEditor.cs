/*
 * Default step editor that shows only the step's "Data Definitions" properties in one
 * ContextEditor. Initialize builds the editor once and, on later calls, ends the current edit
 * before binding the editor to the new step. Submit pushes the bound context's values.
 */
using System.Windows.Controls;
using System.Windows;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Core;
using DecisionsFramework;
using Welnotec.Designers.Flows.QuickAdd;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Logging;
using NorbeTix.UI.Controls;
using DecisionsFramework.SL;
using NorbeTix.UI.Tree;
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.Dialogs;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.ServiceLayer.Services.Folder;
using Welnotec.Designers.Common;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;

namespace Welnotec.Designers.Flows.Editors
{
    public class CreateDataStepDefaultEditor : ContentControl, IFlowStepDefaultEditor
    {
        /// <summary>
        /// Created on the first Initialize and reused on every later call.
        /// </summary>
        ContextEditor editor = null;

        public CreateDataStepDefaultEditor()
        {
            // Stretching lets the hosted editor fill the control.
            this.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            this.VerticalContentAlignment = VerticalAlignment.Stretch;
        }

        #region IFlowStepDefaultEditor Members

        public void Initialize(string flowSessionId, StepDisplayData displayData)
        {
            if (this.editor == null)
            {
                this.editor = new ContextEditor();
                this.editor.ShowOkCancelButtons = false;
                this.editor.EditorType = DecisionsFramework.ServiceLayer.Actions.Common.PropertyEditorType.Step;
                this.Content = editor;
            }
            else
            {
                // Before rebinding, the current edit is ended with EndEdit(true).
                this.editor.EndEdit(true);
            }

            // The builder takes the session and step id plus the filter below, which decides which
            // providers are shown.
            this.editor.SetContextBuilder(new FlowComponentContextBuilder(
                                              flowSessionId,
                                              displayData.StepID, 
                                              false,
                                              this.FilterContextProvider
                    )
                                          );
        }

        /// <summary>
        /// Keeps a provider only when its path starts with "Data Definitions". For example, ["Data
        /// Definitions", "Name"] passes, while ["Inputs"], an empty array or null is rejected.
        /// </summary>
        private bool FilterContextProvider(IContextProvider provider, string[] path)
        {
            //
            // Filter to display only "Data Definitions".
            //
            if (path != null && path.Length > 0 && path[0] == "Data Definitions")
                return true;
            return false;
        }

        #endregion

        #region ISubmitEditor Members

        /// <summary>
        /// Pushes values only when a context is bound and returns true in every case.
        /// </summary>
        public bool Submit()
        {
            if (this.editor != null && this.editor.Context != null)
                this.editor.Context.Submit();
            return true;
        }

        #endregion
    }
}
