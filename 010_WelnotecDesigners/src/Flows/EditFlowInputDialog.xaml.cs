/*
 * Lets the user pick a saved input data element from a tree, edit it in a remote context, and then
 * run, save and run, or cancel. The full constructor wires the buttons and calls LoadTree.
 * LoadTree moves to a worker thread to fetch the flow's inputs, builds an InputData filter and
 * passes it to SetupTree on the UI thread. Picking an element calls OnInputSelected on a worker,
 * which loads the element into the editing context and copies its name into the save box. Save &
 * Run either overwrites the selected element or adds a new one, on a worker, then closes on
 * success or re-enables the controls on failure. Every service call passes editingContext, which
 * stays null until SetEditingContext is called.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Core;
using NorbeTix.UI.Dialogs;
using DecisionsFramework;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Form;
using DecisionsFramework.Design.InputData;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.SL;
using NorbeTix.UI;
using NorbeTix.UI.LocalServices;
using DecisionsFramework.ServiceLayer.Services;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.Persistence.Remote.Shared;
using Welnotec.Editors.Controls;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using Welnotec.Designers.Flows;

namespace Welnotec.Designers.Flows
{
    public partial class EditFlowInputDialog : SilverChildWindow,  IPersistPopupSize
    {
        private readonly object inputsLock = new object();

        public EditFlowInputDialog()
        {
            this.InitializeComponent();

            this.DataContext = this;
            // Default size used when no size has been remembered for this window.
            this.DefaultWindowSize = new Size(500, 320);
        }

        /// <summary>
        /// Tells the caller which button ended the dialog. Save &amp; Run sets it before checking
        /// the name, so it stays SaveAndRun even if validation fails.
        /// </summary>
        private EditFlowInputDialogResult result;
        private string flowId;
        private string folderId;
        /// <summary>
        /// Filled by LoadTree from the flow execution service; may be null, which the loop treats
        /// as empty.
        /// </summary>
        private DataDescription[] flowInputs;
        /// <summary>
        /// Set together with selectedInputName by OnInputSelected. Save &amp; Run uses both to
        /// choose between overwriting and adding.
        /// </summary>
        private string selectedInputId;
        private string selectedInputName;
        private bool isInputListVisible;
        private bool allowSaving;

        public EditFlowInputDialog(bool allowSaving, string actionName, string flowId, string folderId)
            : this()
        {
            this.AllowSaving = allowSaving;
            this.flowId = flowId;
            this.folderId = folderId;
            // Captions come from the action name; for example, "Debug" gives "Save & Debug" and
            // "Debug".
            this.SaveAndRunButton.Content = "Save & " + actionName;
            this.RunButton.Content = actionName;
            this.RunButton.Click += new RoutedEventHandler(OnRunButtonClicked);
            this.CloseButton.Click += new RoutedEventHandler(OnCloseButtonClicked);
            this.SaveAndRunButton.Click += new RoutedEventHandler(OnSaveAndRunButtonClicked);
            // Runs after the handlers are wired; the service call then moves off the UI thread
            // inside LoadTree.
            LoadTree();
        }

        /// <summary>
        /// Remote context id that every InputDataServiceClient call in this dialog passes along.
        /// </summary>
        protected string editingContext;
        public void SetEditingContext(string contextId)
        {
            if (contextId == null)
                throw new ArgumentNullException("contextId");
            this.editingContext = contextId;
            // The editor reads and writes data through this context, so SetEditingContext has to
            // come before any selection is edited.
            this.editor.SetContextBuilder(new RemoteContextBuilder(contextId, false));
        }


        private void LoadTree()
        {
            // Fetching inputs is a blocking service call, so when called on the UI thread the
            // method restarts itself on a worker and returns.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(LoadTree);
                return;
            }
            this.flowInputs = GetInputs(this.flowId);
            List<ElementDataQueryDefinition> dataTypes = new List<ElementDataQueryDefinition>();
            foreach (DataDescription input in this.flowInputs ?? new DataDescription[0])
            {
                if (input == null)
                    continue;
                dataTypes.Add(new ElementDataQueryDefinition { DataType = input.Type, IsArray = input.IsList });
            }

            // Limits the tree to elements of type InputData.
            IntersectFilter query = new IntersectFilter();
            query.FilterList = new BaseElementRegistrationFilter[]
            {
                new ElementTypeFilter
                {
                    Attributes = new[]
                    {
                        DecisionsFramework.ServiceLayer.Services.ConfigurationStorage.ElementType.InputData
                    }
                }
            };

            SetupTree(query);
        }

        private void SetupTree(BaseElementRegistrationFilter query)
        {
            // Building the tree touches controls, so a call from a worker is marshalled to the UI
            // thread.
            if (SilverDispatcher.IsOnUIThread == false)
            {
                SilverDispatcher.Send<BaseElementRegistrationFilter>(SetupTree, query);
                return;
            }
            ElementRegistrationFolderNodeModel folderNodeModel = new ElementRegistrationFolderNodeModel(null, null, true, true);
            folderNodeModel.Query = query;
            folderNodeModel.Types = new[] { DecisionsFramework.ServiceLayer.Services.ConfigurationStorage.ElementType.InputData };
            folderNodeModel.FolderFrom = DecisionsFramework.Design.Properties.Attributes.GetElementRegistrationFrom.ElementData;
            folderNodeModel.Refresh();
            this.tree.RootModelNode = folderNodeModel;
            // The handlers that reveal the inputs grid are attached only when saving is allowed;
            // otherwise this code never changes the grid's visibility.
            if (allowSaving)
            {
                ((ElementRegistrationFolderTreeModel)folderNodeModel.Model).NodeAdded += new NorbeTix.UI.Tree.SilverTreeModelEventHandler(EditFlowInputDialog_NodeAdded);
                ((ElementRegistrationFolderTreeModel)folderNodeModel.Model).Initialized +=new EventHandler(Model_Initialized);
                ((ElementRegistrationFolderTreeModel)folderNodeModel.Model).InitializeError += new EventHandler<NorbeTix.UI.Tree.SilverTreeAsyncModelErrorArgs>(Model_InitializeError);
            }
            this.tree.SelectedNodeChanged += new NorbeTix.UI.Controls.Timber.SilverTreeNodeEventHandler(tree_SelectedNodeChanged);
            // Refreshed a second time, now with the handlers attached.
            folderNodeModel.Refresh();       
        }

        /// <summary>
        /// A load error still reveals the grid, so the user can save under a new name.
        /// </summary>
        void Model_InitializeError(object sender, NorbeTix.UI.Tree.SilverTreeAsyncModelErrorArgs e)
        {
            DisplayInputsGrid();
        }

        /// <summary>
        /// On a successful load, the grid appears only if the tree has at least one node.
        /// </summary>
        void Model_Initialized(object sender, EventArgs e)
        {
            NorbeTix.UI.Tree.ISilverTreeModel model = sender as NorbeTix.UI.Tree.ISilverTreeModel;
            if (model != null)
                if (model.Nodes != null && model.Nodes.Length > 0)
                    DisplayInputsGrid();
        }
        void EditFlowInputDialog_NodeAdded(NorbeTix.UI.Tree.ISilverTreeModel sender, NorbeTix.UI.Tree.SilverTreeModelEventArgs args)
        {
            DisplayInputsGrid();
        }

        /// <summary>
        /// Safe to call repeatedly from any thread: it marshals to the UI thread and only switches
        /// the grid from Collapsed to Visible.
        /// </summary>
        private void DisplayInputsGrid()
        {
            if (SilverDispatcher.IsOnUIThread == false)
            {
                SilverDispatcher.Send(DisplayInputsGrid);
                return;
            }
            if (this.gridInputs.Visibility == Visibility.Collapsed)
                this.gridInputs.Visibility = Visibility.Visible;
        }

        void tree_SelectedNodeChanged(object sender, NorbeTix.UI.Controls.Timber.SilverTreeNodeEventArgs args)
        {
            // Folders and empty events are ignored; only element nodes load data into the editor.
            ElementSelectorDialog.NodeModel node = args == null || args.Node == null ? null : args.Node.NodeData as ElementSelectorDialog.NodeModel;
            if (node == null || !node.IsElement)
                return;
            OnInputSelected(node.Id, node.Label);
        }

        public EditFlowInputDialogResult Result
        {
            get { return this.result; }
            private set { this.result = value; }
        }

        public bool IsInputListVisible
        {
            get
            {
                return this.isInputListVisible;
            }
            set
            {
                this.isInputListVisible = value;
                this.OnPropertyChanged("IsInputListVisible");
            }
        }

        public bool AllowSaving
        {
            get
            {
                return this.allowSaving;
            }
            set
            {
                this.allowSaving = value;
                this.OnPropertyChanged("AllowSaving");
            }
        }


        void OnSaveAndRunButtonClicked(object sender, RoutedEventArgs e)
        {
            this.Result = EditFlowInputDialogResult.SaveAndRun;
            // An empty name keeps the dialog open with every control still enabled.
            if (String.IsNullOrEmpty(this.SaveAsTextBox.Text))
            {
                MessageDialog.Show("Name must be specified");
            }
            else
            {
                // All exits are locked while the save runs. Tag keeps the original caption so
                // RestoreAfterFailedSave can put it back.
                this.SaveAndRunButton.IsEnabled = false;
                this.SaveAndRunButton.Tag = this.SaveAndRunButton.Content;
                TranslationHelper.SetTranslationKey(this.SaveAndRunButton, "Saving...");
                this.RunButton.IsEnabled = false;
                this.CloseButton.IsEnabled = false;
                this.CanClose = false;
                // Overwrites only when an element is selected and its name is unchanged. For
                // example, if "Default" is selected and the box still reads "Default", SaveData
                // runs. If the box is changed to "Default2", AddData creates a new element for the
                // flow.
                if (!String.IsNullOrWhiteSpace(this.selectedInputId) && this.selectedInputName == this.SaveAsTextBox.Text)
                    SilverDispatcher.StartThread<string>(this.SaveData, this.selectedInputId);
                else
                    SilverDispatcher.StartThread<string, string>(this.AddData, this.SaveAsTextBox.Text, this.flowId);
            }
        }

        void OnRunButtonClicked(object sender, RoutedEventArgs e)
        {
            this.Result = EditFlowInputDialogResult.Run;
            // Closes with true, as the successful save paths do; Cancel closes with false.
            window.Close(true);
        }

        void OnCloseButtonClicked(object sender, RoutedEventArgs e)
        {
            this.Result = EditFlowInputDialogResult.Cancel;
            this.window.Close(false);
        }

        /// <summary>
        /// Runs on a worker thread; closing and restoring the controls are both marshalled back to
        /// the UI thread.
        /// </summary>
        protected virtual void SaveData(string inputDataId)
        {
            try
            {
                InputDataServiceClient client = new InputDataServiceClient();
                client.SaveEditedInputData(SilverServices.Context, inputDataId, this.editingContext);
                SilverDispatcher.Send<bool?>(window.Close, true);
            }
            catch (Exception ex)
            {
                // Controls are re-enabled before the error popup, so the dialog is usable again
                // once the popup is dismissed.
                SilverDispatcher.Send(this.RestoreAfterFailedSave);

                SilverErrorPopup.ShowExeption("Error saving input data.", ex);
            }
        }

        /// <summary>
        /// After a failed save, all controls and the caption are restored so the user can retry or
        /// close (on the UI thread; the saves run on a worker).
        /// </summary>
        private void RestoreAfterFailedSave()
        {
            this.SaveAndRunButton.IsEnabled = true;
            // Puts back the caption stored in Tag before the save; if Tag is null, the caption
            // becomes an empty string.
            this.SaveAndRunButton.Content = ((this.SaveAndRunButton.Tag ?? String.Empty)).ToString();
            this.SaveAndRunButton.Tag = null;
            this.RunButton.IsEnabled = true;
            this.CloseButton.IsEnabled = true;
            this.CanClose = true;
        }

        protected virtual void AddData(string name, string flowId)
        {
            try
            {

                InputDataServiceClient client = new InputDataServiceClient();
                // Saves the edited context as a new input data element under the given name for
                // this flow.
                client.AddEditedFlowInputData(SilverServices.Context, flowId, name, this.editingContext);

                SilverDispatcher.Send<bool?>(window.Close, true);
            }
            catch (Exception ex)
            {
                SilverDispatcher.Send(this.RestoreAfterFailedSave);

                SilverErrorPopup.ShowExeption("Error saving input data.", ex);
            }
        }

        /// <summary>
        /// Blocking service call; LoadTree only invokes it from a worker thread.
        /// </summary>
        protected virtual DataDescription[] GetInputs(string flowId)
        {
            DecisionsFramework.Design.Flow.Service.Execution.FlowExecutionServiceClient service = new DecisionsFramework.Design.Flow.Service.Execution.FlowExecutionServiceClient();
            return service.GetFlowInputs(SilverServices.Context, flowId);
        }

        void OnInputSelected(string inputId, string name)
        {
            // Loading the element into the context is a blocking service call, so selection
            // handling moves to a worker.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartSafeThread<string, string>(this.OnInputSelected, inputId, name);
                return;
            }
            InputDataServiceClient client = new InputDataServiceClient();
            client.EditInputData(SilverServices.Context, inputId, this.editingContext);
            // Recorded only after the edit call returns, so a failing load leaves the previous
            // selection in place.
            this.selectedInputId = inputId;
            this.selectedInputName = name;

            ClientEventsHandler.GetNow();
            // Copies the name into the save box on the UI thread. Leaving it unchanged makes Save
            // & Run overwrite this element.
            SilverDispatcher.Send<string>(c => { this.SaveAsTextBox.Text = c; }, name);
        }


        /// <summary>
        /// Fixed key under which this dialog's popup size is persisted through IPersistPopupSize.
        /// </summary>
        public string WindowId
        {
            get { return "EditFlowInputDialog"; }
        }
    }
}
