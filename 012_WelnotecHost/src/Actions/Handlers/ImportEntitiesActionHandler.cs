/*
 * Runs a two-step import: an options dialog, then a multi-select file picker, and then a
 * background worker that uploads the chosen files to the import/export service. The options
 * dialog's Closed handler starts the worker and sets the fields it uses: target folder, files and
 * the chosen options model. The worker runs ImportFiles, which stores the service's ImportResult
 * in a field. When the worker reports completion, it is closed on the UI thread and ShowResults
 * turns that stored result into a message dialog.
 */
namespace Welnotec.Host.Actions.Handlers
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows.Controls;

    using NorbeTix.UI;
    using NorbeTix.UI.Actions;
    using NorbeTix.UI.Controls;
    using NorbeTix.UI.Controls.Workers;
    using NorbeTix.UI.Dialogs;
    using NorbeTix.UI.Workers;

    using DecisionsFramework;
    using DecisionsFramework.Data.DataTypes;
    using DecisionsFramework.Data.ORMapper;
    using DecisionsFramework.ServiceLayer.Actions;
    using DecisionsFramework.ServiceLayer.Actions.Common;
    using DecisionsFramework.ServiceLayer.Services.Folder;
    using DecisionsFramework.ServiceLayer.Services.ImportExport;
    using DecisionsFramework.ServiceLayer.Utilities;
    using DecisionsFramework.SL;

    using Welnotec.Host.Actions.UI;

    /// <summary>
    /// The entity ID passed to Execute is taken as the folder that receives the imported entities.
    /// </summary>
    public class ImportEntitiesActionHandler : BaseActionHandler
    {
        /// <summary>
        /// The three option strings are also the values the options control writes back into
        /// ImportEntitiesModel.ImportOptions. ImportFiles compares them by exact string equality,
        /// so changing the text here changes what each choice maps to.
        /// </summary>
        public const string IMPORT_WITHOUT_PARENTS_HERE = "Import any with Parent Folder Missing here";

        public const string IMPORT_HERE = "Import all here (No Folder Hierarchy will be created)";

        public const string IMPORT_WITHOUT_PARENTS_TO_ROOT = "Import any with Parent Folder Missing as Root Folder";

        private readonly Log log = new Log("ImportEntitiesActionHandler");

        private string[] errors = null;

        #region Properties
        /// <summary>
        /// Set from entityID when the options dialog is accepted, and passed to the service as the
        /// target folder.
        /// </summary>
        private string importFolderId;

        /// <summary>
        /// The files picked in the open-file dialog. Each one is read fully into memory by
        /// GetFileData before upload.
        /// </summary>
        private IEnumerable<FileInfo> importFiles;

        private bool importZipFile;

        /// <summary>
        /// Created anew on each confirmed import, and closed again from its own Completed handler.
        /// </summary>
        private BackgroundWorker worker;

        /// <summary>
        /// The Import result
        /// </summary>
        private ImportResult importResult;

        /// <summary>
        /// Read only by the NoImportNecessary branch of ShowResults, which handles the case where
        /// it and entityFolder are null.
        /// </summary>
        private EntityHeaderData entity;

        private Folder entityFolder;

        private ImportEntitiesModel importEntitiesModel;

        #endregion

        /// <summary>
        /// Validates the arguments before any UI is shown. A null type name, an empty entity ID or
        /// an action that is not an ImportEntitiesAction throws. OnExecutionCompleted is raised
        /// here only on cancel, whether of the options dialog or of the file picker.
        /// </summary>
        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            if (entityTypeName == null)
            {
                throw new ArgumentNullException("entityTypeName");
            }

            if (string.IsNullOrEmpty(entityID))
            {
                throw new ArgumentNullException("entityID");
            }

            if (!(action is ImportEntitiesAction))
            {
                throw new ArgumentException("action must be ImportEntitiesAction");
            }

            var optionsDlg = new OKCancelDialog { CanResize = true };
            var importEntitiesControl = new ImportEntitiesControl();
            // Pre-selects the "missing parent folder here" option, which ImportFiles maps to
            // ImportOptions.CreateFolders.
            importEntitiesControl.DataContext = new ImportEntitiesModel { ImportOptions = IMPORT_WITHOUT_PARENTS_HERE };
            optionsDlg.SetupDialog("Import Entities", string.Empty, "Next", importEntitiesControl);

            optionsDlg.Closed += (a, b) =>
                {
                    // DialogResult is a nullable bool, so a dialog closed without a choice (null)
                    // counts as cancelled, the same as false.
                    if (optionsDlg.DialogResult == null || optionsDlg.DialogResult == false)
                        //canceled
                    {
                        this.OnExecutionCompleted();
                        return;
                    }

                    // The control's DataContext is read back, so the edits the user made to the
                    // pre-built model are the ones used.
                    this.importEntitiesModel = importEntitiesControl.DataContext as ImportEntitiesModel;
                    this.importFolderId = entityID;

                    // something has been chosen and is ready for import
                    var filter = "ZIP Files|*.zip|decObj Files|*.decobj|DAT Files|*.dat|All Files (*.*)|*.*";

                    var fileDlg = new OpenFileDialog
                    {
                        Filter = filter,
                        Multiselect = true
                    };

                    // Cancelling the picker, or confirming it with no files, ends the action
                    // without starting a worker.
                    if (fileDlg.ShowDialog() == false || fileDlg.Files == null || !fileDlg.Files.Any())
                    {
                        this.OnExecutionCompleted();
                        return;
                    }

                    this.importFiles = fileDlg.Files;

                    this.worker = new BackgroundWorker();

                    // Completed is marshalled to the UI thread because it closes the progress
                    // window and opens dialogs.
                    this.worker.Completed += (s, e) => SilverDispatcher.Send(() =>
                        {
                            this.worker.Close();
                            this.ShowResults();
                        });

                    this.worker.SetWindowTitle("Importing...");
                    this.worker.Show();
                    // ImportFiles is the work delegate; it gets the worker instance as its
                    // argument.
                    this.worker.Start(this.ImportFiles);
                };

            optionsDlg.Show();
        }

        private void ImportFiles(IBackgroundWorker worker)
        {
            // If started on the UI thread, the method restarts itself on a new thread with the
            // same worker and returns, so the file reads and the service call never block the UI.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(this.ImportFiles, worker);
            }
            else
            {
                try
                {
                    var files = new List<FileData>();
                    // Each file is read synchronously here on the worker thread, before anything
                    // is sent.
                    foreach (var fileInfo in this.importFiles)
                    {
                        files.Add(GetFileData(fileInfo));
                    }

                    // CreateFolders is the fallback for IMPORT_WITHOUT_PARENTS_HERE and for any
                    // unmatched string. For example, a model value equal to IMPORT_HERE becomes
                    // ImportToSingleFolder.
                    var importOptions = ImportOptions.CreateFolders;

                    if (this.importEntitiesModel.ImportOptions == IMPORT_HERE)
                    {
                        importOptions = ImportOptions.ImportToSingleFolder;
                    }
                    else if (this.importEntitiesModel.ImportOptions == IMPORT_WITHOUT_PARENTS_TO_ROOT)
                    {
                        importOptions = ImportOptions.ImportWithoutParentToRoot;
                    }

                    // The result is kept in a field rather than returned, because ShowResults
                    // reads it later on the UI thread.
                    this.importResult = SilverServices.ImportExportService.Import(SilverServices.Context, files.ToArray(), this.importFolderId, importOptions);
                    SilverDispatcher.Send(this.OnExecutionCompleted);
                }
                catch (Exception e)
                {
                    this.log.LogError(this, e);
                    SilverErrorPopup.ShowException("Importing failed", "Exception while importing", e);
                }
            }
        }

        /// <summary>
        /// Displays the results of a import.
        /// </summary>
        private void ShowResults()
        {
            if (this.importResult == null)
            {
                return;
            }

            switch (this.importResult.Result)
                {
                    case ImportResults.Success:
                        // A Success that still carries error strings offers to list them. If the
                        // user chooses OK, the errors are joined one per line into the popup's
                        // details.
                        if (this.importResult.Errors != null && this.importResult.Errors.Length > 0)
                        {
                            MessageDialog.Show(
                                "Imported with errors", 
                                string.Format("Errors occured while Importing.{0} Would you like to see those errors?", Environment.NewLine),
                                MessageDialogButton.OkCancel, 
                                MessageDialogIcon.Warning, 
                                (sender, args) =>
                                    {
                                    if (args.MessageDialogResult == MessageDialogButton.OK)
                                    {
                                        var errorPopup = new SilverErrorPopup { HasCloseButton = true, Title = "Imported with errors", Description = "Errors occured while importing entities", Details = string.Join(Environment.NewLine, this.importResult.Errors) };
                                        errorPopup.Show();
                                    }
                                });
                        }
                        else
                        {
                            MessageDialog.Show("Entities Imported Succesfully");
                        }
                        break;
                    // UploadCompleted means part of the import waits for a restart. It reports
                    // errors the same way as Success, with a title that marks the import as
                    // partial.
                    case ImportResults.UploadCompleted:
                        if (this.importResult.Errors != null && this.importResult.Errors.Length > 0)
                        {
                            MessageDialog.Show(
                                "Partially Imported with errors. (Restart Pending)", 
                                string.Format("Errors occured while Importing.{0} Would you like to see those errors?", Environment.NewLine),
                                MessageDialogButton.OkCancel, 
                                MessageDialogIcon.Warning, 
                                (sender, args) =>
                                    {
                                    if (args.MessageDialogResult == MessageDialogButton.OK)
                                    {
                                        var errorPopup = new SilverErrorPopup { HasCloseButton = true, Title = "Imported with errors", Description = "Errors occured while importing entities", Details = string.Join(Environment.NewLine, this.importResult.Errors) };
                                        errorPopup.Show();
                                    }
                                });
                        }
                        else
                        {
                            MessageDialog.Show("Partial Import Completed. Remaining entities will be imported post restart.");
                        }
                        break;
                    case ImportResults.NoImportNecessary:
                        // This branch reads entity and entityFolder when they are set, and shows a
                        // general message otherwise.
                        string msg = this.entity == null
                            ? "The selected entities are not modified and not need to be updated"
                            : string.Format("'{0}' is not modified and not need to be updated", this.entity.EntityName);
                        // The folder path is added only when the entity's folder differs from the
                        // import target, telling the user where the unchanged entity already
                        // lives.
                        if (this.entity != null && this.entityFolder != null && !string.Equals(this.entity.FolderID, this.importFolderId))
                        {
                            msg = string.Format("'{0}' is not need to be updated and located in folder: '{1}'", this.entity.EntityName, this.entityFolder.FullPath);
                        }

                        this.log.LogDebug(this, msg);
                        MessageDialog.Show("Import is not necessary", msg);
                        break;
                    default:
                        throw new Exception("Unknown import result");
                }
        }

        /// <summary>
        /// Reads the whole file into a byte array sized from FileInfo.Length.
        /// </summary>
        private byte[] GetFileBytes(FileInfo file)
        {
            byte[] data;
            using (Stream fileReader = file.OpenRead())
            {
                using (var binaryReader = new BinaryReader(fileReader))
                {
                    data = new byte[file.Length];
                    binaryReader.Read(data, 0, data.Length);
                }
            }
            return data;
        }

        /// <summary>
        /// Packs one file for upload. Only the file name, with no directory, travels with the
        /// bytes, and the buffer is sized from FileInfo.Length, so the whole file is held in
        /// memory.
        /// </summary>
        private FileData GetFileData(FileInfo file)
        {
            byte[] data;
            using (Stream fileReader = file.OpenRead())
            {
                using (var binaryReader = new BinaryReader(fileReader))
                {
                    data = new byte[file.Length];
                    binaryReader.Read(data, 0, data.Length);
                }
            }
            return new FileData(file.Name, data);
        }
    }
}
