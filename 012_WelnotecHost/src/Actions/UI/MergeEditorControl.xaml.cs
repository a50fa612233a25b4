/*
 * Presents two objects for merging in a merge editor panel and lets the user swap them, hide
 * matching properties, save or cancel. The model can arrive ready-made, in which case the panel is
 * filled at once. It can also be fetched from the merge editor service on a background thread from
 * two data pairs, then applied on the UI thread through SilverDispatcher.Send. Until that fetch
 * finishes, MergeEditorModel is null and the switch and save handlers return without acting.
 * Saving either completes the panel's edit or passes context ids to SaveMergeEditorClick,
 * depending on whether the model names a merge edit action.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Services.MergeEditor;
using DecisionsFramework;
using DecisionsFramework.SL;
using NorbeTix.UI;
namespace Welnotec.Host.Actions.UI
{
    public partial class MergeEditorControl : UserControl
    {
        /// <summary>
        /// This is the absolute swap state sent to the service, and each switch click flips it. The
        /// first click sends true and the second sends false.
        /// </summary>
        private bool IsSwitched = false;
        public MergeEditorModel MergeEditorModel;
        public SetMergeEditorValueDelegate SaveMergeEditorClick;

        /// <summary>
        /// Only the data-pair constructor sets these; the model constructor leaves both null.
        /// </summary>
        private DataPair ObjectToKeepPair;
        private DataPair ObjectToDeletePair;

        /// <summary>
        /// Raised by the close button after the layout has been cleared.
        /// </summary>
        public EventHandler Canceled;
        public MergeEditorControl(MergeEditorModel mergeEditorModel)
        {
            MergeEditorModel = mergeEditorModel;
            InitializeComponent();
            this.Initialize();

        }

        /// <summary>
        /// Throws BusinessRuleException if either object generator is missing. With the data-pair
        /// constructor, this runs on the UI thread after the fetch completes.
        /// </summary>
        private void Initialize()
        {
            if (MergeEditorModel.ObjectToKeepGenerator != null && MergeEditorModel.ObjectToDeleteGenerator != null)
            {
                this.MergeEditorPanel.IntializeContent(MergeEditorModel);
                this.SetCreatedOnByValue(MergeEditorModel);
            }
            else
            {
                throw new BusinessRuleException("One of the object pass to merge editor is null.");
            }
        }
        public MergeEditorControl(DataPair objectToKeepPair, DataPair objectToDeletePair)
        {
            ObjectToKeepPair = objectToKeepPair;
            ObjectToDeletePair = objectToDeletePair;
            InitializeComponent();
            // The service call runs off the UI thread, and Send marshals Initialize back so the
            // panel is filled on the UI thread.
            SilverDispatcher.StartThread(() =>
            {
                MergeEditorModel = new MergeEditorServiceClient().GetMergeEditorModel(SilverServices.Context,
                ObjectToKeepPair, ObjectToDeletePair, false);

                SilverDispatcher.Send(Initialize);
            });
        }

        private void ChkHideMatchChecked(object sender, RoutedEventArgs e)
        {
            this.MergeEditorPanel.SetMatchingProprtyVisibility(Visibility.Collapsed);
        }

        private void ChkHideMatchUnChecked(object sender, RoutedEventArgs e)
        {
            this.MergeEditorPanel.SetMatchingProprtyVisibility(Visibility.Visible);
        }

        private void btnSwitchClick(object sender, RoutedEventArgs e)
        {
            if (MergeEditorModel == null)
                return;
            // Clears the hide-match box and stops the current edit before reloading, because the
            // panel is rebuilt from the returned model.
            this.ChkHideMatch.IsChecked = false;
            this.MergeEditorPanel.MergeEditorPanelEditor.Context.EditComplete(EditCompleteType.StopEdit);
            IsSwitched = !IsSwitched;
            SilverDispatcher.StartThread(() =>
            {
                // Without a merge edit action name, the whole model is fetched again from the
                // stored data pairs with the new swap flag. With a name, the service switches that
                // action's objects.
                if (String.IsNullOrEmpty(MergeEditorModel.MergeEditActionUniqueName))
                {
                    MergeEditorModel = new MergeEditorServiceClient().GetMergeEditorModel(SilverServices.Context,
                        ObjectToKeepPair, ObjectToDeletePair, IsSwitched);
                }
                else
                {
                    MergeEditorModel = new MergeEditorServiceClient().SwitchMergeEditorOjects(SilverServices.Context, MergeEditorModel.MergeEditActionUniqueName, IsSwitched);
                }
                // Back on the UI thread, the old panel content is cleared before the new model is
                // loaded, then the creation labels are refreshed.
                SilverDispatcher.Send(() =>
                {
                    this.MergeEditorPanel.ClearPanel();
                    this.MergeEditorPanel.IntializeContent(MergeEditorModel);
                    this.SetCreatedOnByValue(MergeEditorModel);
                });


            });
        }

        private void SetCreatedOnByValue(MergeEditorModel MergeEditorModel)
        {
            // Each label is written only when its value is non-null, so a null value leaves
            // whatever text the label already showed.
            if (MergeEditorModel.ObjectToKeepCreatedDate != null)
            {
                rtbkCreatedOn.Text = MergeEditorModel.ObjectToKeepCreatedDate;
            }
            if (MergeEditorModel.ObjectToKeepCreatedBy != null)
            {
                rtbkCreatedBy.Text = MergeEditorModel.ObjectToKeepCreatedBy;
            }
            if (MergeEditorModel.ObjectToDeleteCreatedDate != null)
            {
                rtbdCreatedOn.Text = MergeEditorModel.ObjectToDeleteCreatedDate;
            }
            if (MergeEditorModel.ObjectToDeleteCreatedBy != null)
            {
                rtbdCreatedBy.Text = MergeEditorModel.ObjectToDeleteCreatedBy;
            }

        }
        private void MergeEditorDialogClose_Click(object sender, RoutedEventArgs e)
        {
            // The visual tree is emptied before Canceled fires, so handlers see an already cleared
            // control.
            LayoutRoot.Children.Clear();
            if (this.Canceled != null)
                Canceled(sender, e);
        }

        /// <summary>
        /// Calls the save merge editor delegate or EditCompleteType.AcceptEdit 
        /// to trigger validation and saving in the merge editor panel.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (MergeEditorModel == null)
                return;
            if (!(String.IsNullOrEmpty(MergeEditorModel.MergeEditActionUniqueName)))
            {
                MergeEditorPanel.MergeEditorPanelEditor.Context.EditComplete(EditCompleteType.AcceptEdit);
            }               
            else
            {
                // The resulting object's id is the panel's own ContextId, passed alongside the
                // model's ids for the kept and deleted objects. With no subscriber, nothing
                // happens.
                if (SaveMergeEditorClick != null)
                    SaveMergeEditorClick(this, new MergeEventArgs(MergeEditorModel.ContextIdObjectToKeep,
                        MergeEditorModel.ContextIdObjectToDelete, this.MergeEditorPanel.ContextId));                
            }               
        }
    }
 }
