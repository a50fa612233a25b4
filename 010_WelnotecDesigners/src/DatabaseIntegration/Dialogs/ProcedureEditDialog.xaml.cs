/*
 * A dialog that edits a procedure definition, held on the server under a context id, in a
 * ContextEditor without its own OK/Cancel buttons. Setting ContextID binds the editor to that
 * remote context. OK blocks on Invalid-level breaks and otherwise saves through a background
 * worker window. The dialog result becomes true only after the save completes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Core;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Controls.Workers;
using static NorbeTix.UI.SilverServices;
using NorbeTix.UI.Workers;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using System.Linq;
using NorbeTix.UI.Controls.PropertyGrid;
using DecisionsFramework.ServiceLayer.Actions.Common;
using System;
using DecisionsFramework;
using DecisionsFramework.SL;

namespace Welnotec.Designers.DatabaseIntegration.Dialogs
{
    public partial class ProcedureEditDialog : SilverChildWindow
    {
        private readonly ContextEditor editor;
        /// <summary>
        /// The same id is given to the editor's context builder and later passed to
        /// SaveProcedureByContext.
        /// </summary>
        private string contextId;

        public ProcedureEditDialog(string contextId)
        {
            InitializeComponent(); 
            contentZoneScrollViewer.Content = editor = new ContextEditor
            {
                ShowOkCancelButtons = false,
                EditorType = PropertyEditorType.Horizontal,
            };


            DefaultWindowSize = new Size(600, 700);
            CanResize = true;

            // With a null or empty id the setter is skipped, so the editor has no context builder
            // until ContextID is assigned.
            if (!string.IsNullOrEmpty(contextId)) ContextID = contextId;  
        }

        public string ContextID
        {
            get
            { return this.contextId; }
            set
            {
                contextId = value;
                // Each assignment builds a new RemoteContextBuilder, so the editor switches to
                // whatever context was set last.
                editor.SetContextBuilder(new RemoteContextBuilder(contextId, false));
            }
        }

        void OnOkButtonClick(object sender, RoutedEventArgs e)
        {
            var invalidReasons = editor.Context.GetInvalidReasons();
            // Reasons below Invalid level, such as warnings, do not block saving; only a count of
            // Invalid breaks above zero returns early.
            if (invalidReasons != null && invalidReasons.Length > 0)
            {            
                int breakCount = invalidReasons.Count(x => x.Level== BreakLevel.Invalid); 
                if (breakCount > 0)
                {
                    MessageDialog.Show(String.Format("{0} validation break(s)", breakCount), BuildValidationIssuesMessage(invalidReasons)); 
                    return;
                }
            }
            Save(); 
        }

        void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
        
        private string BuildValidationIssuesMessage(ValidationIssue[] issues)
        {
            string result = "";
            foreach (var issue in issues)
            {               
                // Only Invalid-level reasons are listed, so the message matches the break count in
                // the title; each reason ends with a newline.
                if (issue.Level != BreakLevel.Invalid)
                    continue;
                result += issue.Reason + System.Environment.NewLine;
            }
            return result;
        }

        private void Save()
        { 
            var worker = new NorbeTix.UI.Controls.Workers.BackgroundWorker { CanCloseWhenCrashed = true }; 
            // Completion is raised off the UI thread, so closing the progress window and setting
            // DialogResult are marshalled to the dispatcher.
            worker.Completed +=(s, a) => worker.Dispatcher.BeginInvoke(() =>
            {
                worker.Close();
                this.DialogResult = true;
            });
            // On a crash the progress window closes but this dialog stays open with its edits, and
            // the exception is shown.
            worker.Crashed +=(s, a) =>
            {
                worker.Dispatcher.BeginInvoke(worker.Close);
                SilverErrorPopup.ShowException("Error", "Error while saving a procedure definition", a.Exception);
            };
            worker.SetWindowTitle("Saving procedure definition");
            worker.Show();
            worker.Start(w =>
            {
                w.ShowMessage("Saving");
                // The actual save runs in the worker, so the UI stays responsive.
                NorbeTix.UI.SilverServices.DatabaseProcedureDefinitionService.SaveProcedureByContext(NorbeTix.UI.SilverServices.Context, contextId);
            });
        }
    }
}
