/*
 * Drives the export of one or several entities. The steps are an options dialog, then an optional
 * dialog to choose which related entities to export, then a background export that is either
 * downloaded into a local ZIP file or written on the server. Both Execute entry points store their
 * choices in the handler's properties (EntityID or EntityIDs, ExportEntityOptions, SaveDialog).
 * The worker methods and ShowResults read those properties later, so they must be set before a
 * worker starts. Service calls run off the UI thread, while dialogs, file writes and messages go
 * back through SilverDispatcher. Each cancel and each finished worker ends in
 * OnExecutionCompleted.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using NorbeTix.UI;
using NorbeTix.UI.Actions.Interfaces;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Workers;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Workers;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Actions;
using Welnotec.Host.Actions.UI;
using DecisionsFramework;
using DecisionsFramework.ServiceLayer.Services.FileReference;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.Utilities.Messaging;
using System.Collections.Generic;
using NorbeTix.UI.Actions;
using DecisionsFramework.ServiceLayer.Services.ImportExport;

namespace Welnotec.Host.Actions.Handlers
{
    /// <summary>
    /// Serves both the single-entity Execute from BaseActionHandler and the multi-entity Execute
    /// from IMultipleActionHandler. The state kept between dialog callbacks lives on the instance,
    /// so overlapping exports on one instance would share it.
    /// </summary>
    public class ExportEntitiesActionHandler : BaseActionHandler, IMultipleActionHandler
    {
        private readonly Log log = new Log("ExportEntitiesActionHandler");

        /// <summary>
        /// Target of the single-entity Include and Exclude paths only; the Select path exports
        /// through EntityIDs instead.
        /// </summary>
        string EntityID { get; set; }
        /// <summary>
        /// Input of the multi-entity workers. It is filled from the action's entity list, or
        /// replaced by whatever the user ticks in the selection dialog.
        /// </summary>
        string [] EntityIDs { get; set; }
        ExportOptionsModel ExportOptions { get; set; }
        ExportEntitiesModel ExportEntityOptions { get; set; }
        /// <summary>
        /// Shown on the UI thread before any worker starts; the workers later call its OpenFile
        /// back on the UI thread to write the result.
        /// </summary>
        SaveFileDialog SaveDialog { get; set; }
        /// <summary>
        /// Filled by the server export methods and read by ShowResults when DownloadFile is false.
        /// </summary>
        string ExportedServerPath { get; set; }
        /// <summary>
        /// Set by a worker's catch block so the completion handler skips ShowResults after the
        /// error popup.
        /// </summary>
        bool IsErrorHappened { get; set; }

        /// <summary>
        /// Shows the options dialog; all further work happens in its Closed handler once the user
        /// confirms.
        /// </summary>
        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            ExportEntitiesAction act = (ExportEntitiesAction)action;
            EntityID = entityID;
            string defaultModuleName = act.ModuleName;
            
            var optionsDlg = new OKCancelDialog()
            {
                CanResize = true
            };

            ExportEntitiesControl entityOptionsControl = new ExportEntitiesControl();
            // Single-entity exports default to letting the user choose related entities and to
            // downloading a file.
            entityOptionsControl.DataContext = new ExportEntitiesModel { SubEntitiesOption = "Select", DownloadFile = true };
            optionsDlg.SetupDialog("Export Entities", string.Empty, "Next", entityOptionsControl);
            optionsDlg.Closed += (a, b) =>
            {
                if (optionsDlg.DialogResult != true)
                {
                    OnExecutionCompleted();
                    return;
                }
                
                ExportEntityOptions = entityOptionsControl.DataContext as ExportEntitiesModel;
                // Select sends the picked IDs through MultipleEntitiesExport. Include and Exclude
                // export only EntityID, with or without its children.
                if (ExportEntityOptions.SubEntitiesOption == "Select")
                {
                    var selectionDialog = new OKCancelDialog()
                    {
                        CanResize = true
                    };
                    var selectEntitiesControl = new SelectExportEntitiesControl();
                    selectionDialog.SetupDialog("Select Export Entities", string.Empty, "Next", selectEntitiesControl);
                    // Loads the candidate entities off the UI thread and assigns them to the
                    // control through Send, so the dialog can be visible before its list is
                    // filled.
                    SilverDispatcher.StartThread(() =>
                    {
                        ExportObjectInfo[] exportObjectInfos = NorbeTix.UI.SilverServices.ImportExportService.GetExportEntityObjectInfo(userContext, entityID, ExportEntityOptions.ChangedEntitiesOnly);
                        SilverDispatcher.Send(() => selectEntitiesControl.ExportObjectInfos = exportObjectInfos);
                    });
                    
                    selectionDialog.Closed += (i, o) =>
                    {
                        if (selectionDialog.DialogResult != true)
                        {
                            OnExecutionCompleted();
                        }
                        else
                        {
                            EntityIDs = selectEntitiesControl.GetSelectedEntities();
                            // A null or empty selection ends the action with a message instead of
                            // running an export.
                            if (EntityIDs != null && EntityIDs.Length > 0)
                            {
                                MultipleEntitiesExport();
                            }
                            else
                            {
                                // The action ends after this message.
                                MessageDialog.Show("No Items selected for Export");
                                OnExecutionCompleted();
                            }
                        }
                    };

                    selectionDialog.Show();
                }
                else
                {
                    // Download path: the save dialog must be confirmed first, because the worker
                    // only writes into the stream that SaveDialog opens.
                    if (ExportEntityOptions.DownloadFile)
                    {
                        SaveDialog = new SaveFileDialog();
                        SaveDialog.Filter = "ZIP File (.zip)|*.zip|All Files (*.*)|*.*";

                        if (SaveDialog.ShowDialog() != true)
                        {
                            OnExecutionCompleted();
                            return;
                        }
                        var worker = new BackgroundWorker();
                        // Runs on the UI thread, closing the progress window and showing the
                        // success message only when no worker caught an exception.
                        worker.Completed += (s, e) => SilverDispatcher.Send(() =>
                        {
                            worker.Close();
                            if (!IsErrorHappened) ShowResults();
                            OnExecutionCompleted();
                        });
                        worker.SetWindowTitle("Exporting...");
                        worker.Show();

                        // The download path runs ExportZip, and the server path runs
                        // ExportToServer.
                        worker.Start(ExportZip);
                    }
                    else
                    {

                        var worker = new BackgroundWorker();
                        worker.Completed += (s, e) => SilverDispatcher.Send(() =>
                        {
                            worker.Close();
                            if (!IsErrorHappened) ShowResults();
                            OnExecutionCompleted();
                        });
                        worker.SetWindowTitle("Exporting...");
                        worker.Show();

                        worker.Start(ExportToServer);
                    }
                }

            };
            optionsDlg.Show();
        }

        /// <summary>
        /// When called on the UI thread, it relaunches itself on a new thread and returns, so the
        /// blocking service call never runs on the UI thread.
        /// </summary>
        void ExportZip(IBackgroundWorker worker)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread<IBackgroundWorker>(ExportZip, worker);
                return;
            }
            try
            {
                // Only Include exports child entities; Exclude, and any other value, passes false.
                bool isIncludeChildren = ExportEntityOptions.SubEntitiesOption == "Include";
                var exportFile = SilverServices.ImportExportService.ExportEntity(SilverServices.Context, EntityID, isIncludeChildren, ExportEntityOptions.ModuleName, ExportEntityOptions.RequireApproval, ExportEntityOptions.ChangedEntitiesOnly);

                // The returned Contents array is written in one call into the file the user chose,
                // on the UI thread where SaveDialog was shown.
                SilverDispatcher.SafeSend(() =>
                {
                    using (var fs = SaveDialog.OpenFile())
                    {
                        fs.Write(exportFile.Contents, 0, exportFile.Contents.Length);
                    }
                });
            }
            catch (Exception e)
            {
                // Errors are logged and shown here rather than rethrown, and the flag stops the
                // success message.
                IsErrorHappened = true;
                log.LogError(this, e);
                SilverErrorPopup.ShowException("Exporting failed", "Exception while exporting", e);
            }
        }

        /// <summary>
        /// Same thread hand-off as ExportZip, but the server keeps the file and only its path comes
        /// back.
        /// </summary>
        void ExportToServer(IBackgroundWorker worker)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread<IBackgroundWorker>(ExportToServer, worker);
                return;
            }
            try
            {
                 bool isIncludeChildren = ExportEntityOptions.SubEntitiesOption == "Include";
                // The returned path is kept in ExportedServerPath for ShowResults.
                var exportFile = ExportedServerPath = SilverServices.ImportExportService.ExportEntityToServer(SilverServices.Context, EntityID, isIncludeChildren, ExportEntityOptions.ModuleName, ExportEntityOptions.RequireApproval, ExportEntityOptions.ChangedEntitiesOnly);
            }
            catch (Exception e)
            {
                IsErrorHappened = true;
                log.LogError(this, e);
                SilverErrorPopup.ShowException("Exporting failed", "Exception while exporting", e);
            }
        }

        /// <summary>
        /// Download exports pick a message by SubEntitiesOption, and an option outside the three
        /// cases shows nothing. Server exports report the path that was stored.
        /// </summary>
        void ShowResults()
        {
            if (ExportEntityOptions.DownloadFile)
            {
                switch (ExportEntityOptions.SubEntitiesOption)
                {
                    case "Include":
                        MessageDialog.Show("Entities exported completely");
                        break;
                    case "Exclude":
                        MessageDialog.Show("Entities exported without sub entities");
                        break;
                    case "Select":
                        MessageDialog.Show("Selected Entities exported completely");
                        break;
                }
            }
            else
            {
                MessageDialog.Show("Entities exported to " + ExportedServerPath);
            }
        }

        /// <summary>
        /// Multi-entity entry point. It takes the IDs from the action list and then follows the
        /// same dialog flow as the single-entity Execute.
        /// </summary>
        public void Execute(AbstractUserContext userContext, BaseActionType action, EntityActionInfo[] actionIds, string folderID)
        {
            EntityIDs = actionIds.Select(a => a.EntityID).ToArray();
            
            var optionsDlg = new OKCancelDialog()
            {
                CanResize = true
            };

            ExportEntitiesControl entityOptionsControl = new ExportEntitiesControl();
            // Unlike the single-entity path, the default here is to include child entities.
            entityOptionsControl.DataContext = new ExportEntitiesModel { SubEntitiesOption = "Include", DownloadFile = true };
            optionsDlg.SetupDialog("Export Entities", string.Empty, "Next", entityOptionsControl);
            optionsDlg.Closed += (a, b) =>
            {
                if (optionsDlg.DialogResult != true)
                {
                    OnExecutionCompleted();
                    return;
                }
                
                ExportEntityOptions = entityOptionsControl.DataContext as ExportEntitiesModel;
                if (ExportEntityOptions.SubEntitiesOption == "Select")
                {
                    var selectionDialog = new OKCancelDialog()
                    {
                        CanResize = true
                    };
                    var selectEntitiesControl = new SelectExportEntitiesControl();
                    selectionDialog.SetupDialog("Select Export Entities", string.Empty, "Next", selectEntitiesControl);
                    SilverDispatcher.StartThread(() =>
                    {
                        // Fetches candidates for all IDs in one call, then fills the control on
                        // the UI thread.
                        ExportObjectInfo[] exportObjectInfos = NorbeTix.UI.SilverServices.ImportExportService.GetExportEntitiesObjectInfo(userContext, EntityIDs, ExportEntityOptions.ChangedEntitiesOnly);
                        SilverDispatcher.Send(() => selectEntitiesControl.ExportObjectInfos = exportObjectInfos);
                    });
                    selectionDialog.Closed += (d, g) =>
                    {
                        if (selectionDialog.DialogResult != true)
                        {
                            OnExecutionCompleted();
                        }
                        else
                        {
                            EntityIDs = selectEntitiesControl.GetSelectedEntities();
                            if (EntityIDs != null && EntityIDs.Length > 0)
                            {
                                MultipleEntitiesExport();
                            }
                            else
                            {
                                MessageDialog.Show("No Items selected for Export");
                                OnExecutionCompleted();
                            }
                        }

                    };

                    selectionDialog.Show();
                }
                else
                {
                    // Include or Exclude exports every entity from the action list without a
                    // selection step.
                    MultipleEntitiesExport();
                }
            };
            optionsDlg.Show();
        }

        /// <summary>
        /// Shared by both Execute paths, and reads EntityIDs and ExportEntityOptions as they stand
        /// when it is called. A cancelled save dialog ends the action without starting a worker.
        /// </summary>
        private void MultipleEntitiesExport()
        {
            if (ExportEntityOptions.DownloadFile)
            {
                SaveDialog = new SaveFileDialog();
                SaveDialog.Filter = "ZIP File (.zip)|*.zip|All Files (*.*)|*.*";

                if (SaveDialog.ShowDialog() != true)
                {
                    OnExecutionCompleted();
                }
                else
                {

                    var worker = new BackgroundWorker();
                    worker.Completed += (s, e) => SilverDispatcher.Send(() =>
                    {
                        worker.Close();
                        if (!IsErrorHappened) ShowResults();
                        OnExecutionCompleted();
                    });
                    worker.SetWindowTitle("Exporting...");
                    worker.Show();

                    worker.Start(MultipleExportToZip);
                }
            }
            else
            {
                var worker = new BackgroundWorker();
                worker.Completed += (s, e) => SilverDispatcher.Send(() =>
                {
                    worker.Close();
                    if (!IsErrorHappened) ShowResults();
                    OnExecutionCompleted();
                });
                worker.SetWindowTitle("Exporting...");
                worker.Show();

                worker.Start(MultipleExportToServer);
            }
        }

        /// <summary>
        /// Server variant for several entities, with the same UI-thread hand-off and error handling
        /// as ExportToServer.
        /// </summary>
        void MultipleExportToServer(IBackgroundWorker worker)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread<IBackgroundWorker>(MultipleExportToServer, worker);
                return;
            }
            try
            {
                bool isIncludeChildren = ExportEntityOptions.SubEntitiesOption == "Include";
                var exportFile = ExportedServerPath=SilverServices.ImportExportService.ExportEntitiesToServer(SilverServices.Context, EntityIDs, isIncludeChildren, ExportEntityOptions.ModuleName,ExportEntityOptions.RequireApproval, ExportEntityOptions.ChangedEntitiesOnly);
                
            }
            catch (Exception e)
            {
                IsErrorHappened = true;
                log.LogError(this, e);
                SilverErrorPopup.ShowException("Exporting failed", "Exception while exporting", e);
            }
        }
        /// <summary>
        /// Download variant for several entities. The server returns a file reference, and the
        /// bytes are then fetched page by page and written once at the end.
        /// </summary>
        void MultipleExportToZip(IBackgroundWorker worker)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread<IBackgroundWorker>(MultipleExportToZip, worker);
                return;
            }
            try
            {
                bool isIncludeChildren = ExportEntityOptions.SubEntitiesOption == "Include";
               
                var fileReference = SilverServices.ImportExportService.ExportEntitiesAndGetFileReference(SilverServices.Context, EntityIDs, isIncludeChildren, ExportEntityOptions.ModuleName,ExportEntityOptions.RequireApproval, ExportEntityOptions.ChangedEntitiesOnly);


                // Page size in bytes requested from FileReferenceService.GetData per call.
                const int PAGED_LIMIT = 50000;
                var offset = 0;
                var size = fileReference.Size;

                var limit = PAGED_LIMIT;
                // A file smaller than one page is fetched in a single call of exactly its size.
                if (PAGED_LIMIT > fileReference.Size)
                {
                    limit = fileReference.Size;
                }

                List<Byte> contents = new List<byte>();
                
                // Example with a Size of 120000: pages at 0 and 50000 fetch 50000 each, leaving
                // 20000. The page at 100000 shrinks limit to 20000, size reaches 0, and the loop
                // ends at 120000. With a Size of 0 the body never runs and nothing is written.
                for (var start = offset; start < fileReference.Size; start = start + limit)
                {
                    if (size < limit)
                    {
                        limit = size;
                    }
                    
                    var file = SilverServices.FileReferenceService.GetData(SilverServices.Context, fileReference, start, limit);
                    // A null page adds no bytes, but size still drops by limit, so the loop still
                    // ends.
                    if (file != null)
                        contents.AddRange(file.Contents);
                    size = size - limit;
                    // The collected bytes are written only after the last page, on the UI thread
                    // that owns SaveDialog.
                    if( size <= 0 )
                    {
                        SilverDispatcher.Send(() =>
                            {
                                using (var fs = SaveDialog.OpenFile())
                                {
                                    fs.Write(contents.ToArray(), 0, contents.Count);
                                }
                            });
                        
                    }

                }
            }
            catch (Exception e)
            {
                IsErrorHappened = true;
                log.LogError(this, e);
                SilverErrorPopup.ShowException("Exporting failed", "Exception while exporting", e);
            }
        }
    }
}
