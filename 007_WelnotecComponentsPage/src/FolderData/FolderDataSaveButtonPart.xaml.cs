/*
 * Shows a themed save button that commits a folder's pending data changes. In preview and runtime,
 * InitializePart styles and wires the button and subscribes to folder data change messages. A
 * click swaps the button for a spinner, commits on a background thread, and restores the button
 * through SilverDispatcher.Send. After a successful save the button stays disabled until a change
 * message for the same folder re-enables it. Close unhooks the click handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Controls;
using DecisionsFramework;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Services.Folder;
using NorbeTix.UI;
using NorbeTix.UI.Themes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using NorbeTix.UI.LocalServices;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.Utilities;

namespace Welnotec.Components.Page.FolderData {
    public partial class FolderDataSaveButtonPart : SilverPart {
        public FolderDataSaveButtonPart() {
            InitializeComponent();
            ComponentName = "Save Button";
            this.Title = this.ComponentName;
        }

        /// <summary>
        /// Registered under the name "Text" with a default of "Save". Every change reruns the
        /// button setup, so the caption follows the property even after the part has been
        /// initialized.
        /// </summary>
        public static readonly DependencyProperty text = DependencyProperty.Register("Text", typeof(string), typeof(FolderDataSaveButtonPart), new PropertyMetadata("Save", OnTextChanged));

        [WritableValue()]
        [PropertyClassification(0, "Text", "Button Settings")]
        public string Text {
            get {
                return GetValue(text) as string;
            }
            set {
                SetValue(text, value);
            }
        }

        /// <summary>
        /// The static callback the dependency property requires; it casts the owner back to this
        /// part so its caption can be refreshed.
        /// </summary>
        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ((FolderDataSaveButtonPart)d).IntializeFolderSaveDataButtonPart();
        }

        public override void InitializePart(DecisionsFramework.SL.PageContext context) {
            base.InitializePart(context);

            // Only preview and runtime wire the button and listen for data
            // changes. Every other state turns off hit-testing, so the button never takes clicks
            // there.
            switch (this.EnvironmentState) {
                case NorbeTix.UI.Core.FormDesignerModel.SilverEnvironmentState.Preview:
                case NorbeTix.UI.Core.FormDesignerModel.SilverEnvironmentState.Runtime: {
                        IntializeFolderSaveDataButtonPart();
                        SubscribeToNotificationBusEvents();
                        break;
                    }
                case NorbeTix.UI.Core.FormDesignerModel.SilverEnvironmentState.Design:
                default: {
                        LayoutRoot.IsHitTestVisible = false;
                        break;
                    }
            }
        }

        /// <summary>
        /// Performed once most controls are finished initializing.
        /// </summary>
        private void IntializeFolderSaveDataButtonPart() {
            this.btnSaveFolderData.Style = ThemeManager.Instance.GetStyle("Button");
            this.btnSaveFolderData.Content = Text;

            // Removing before adding keeps exactly one handler attached. This setup runs from
            // InitializePart and again on every Text change, and without the removal each run
            // would add another commit per click.
            this.btnSaveFolderData.Click -= this.btnSaveFolderData_Click;
            this.btnSaveFolderData.Click += this.btnSaveFolderData_Click;
        }

        private void btnSaveFolderData_Click(object sender, RoutedEventArgs e) {
            // Collapsing the button before the thread starts also keeps a second click from
            // starting a parallel commit while one is running.
            this.btnSaveFolderData.Visibility = Visibility.Collapsed;
            this.saveSpinnerBack.Visibility = Visibility.Visible;
            this.saveSpinnerBack.IsSpinning = true;

            SilverDispatcher.StartThread(() => {
                // Set only after CommitAdditionalFolderData returns, so a failing commit leaves it
                // false. A failure in RefreshData after that still counts as committed and leaves
                // the button disabled.
                bool committed = false;
                try {
                    // Sends only the values FolderDataHelper reports as changed for this folder,
                    // then asks the helper to refresh that folder's data.
                    NorbeTix.UI.SilverServices.FolderService.CommitAdditionalFolderData(base.Context.UserContext, base.Context.FolderId, FolderDataHelper.GetChangedData(base.Context.FolderId));
                    committed = true;
                    FolderDataHelper.RefreshData(base.Context.FolderId);
                }
                catch (Exception ex) {
                    this.HandleException(ex);
                }
                finally {
                    // This runs on success and failure alike. After a successful commit the button
                    // comes back disabled and stays so until a FolderDataChangedMessage for this
                    // folder arrives; after a failed commit it stays enabled so the save can be retried.
                    SilverDispatcher.Send(() => {
                        this.btnSaveFolderData.IsEnabled = !committed;
                        this.btnSaveFolderData.Visibility = Visibility.Visible;
                        this.saveSpinnerBack.IsSpinning = false;
                        this.saveSpinnerBack.Visibility = Visibility.Collapsed;
                    });
                }
            });
        }

        /// <summary>
        /// Listens only on the folder notification bus; OnFolderDataChanged then drops messages for
        /// other folders.
        /// </summary>
        protected override void SubscribeToNotificationBusEvents() {
            this.AddListener<FolderDataChangedMessage>(KnownNotificationBuses.FolderNotificationBus, OnFolderDataChanged);
        }

        private void OnFolderDataChanged(FolderDataChangedMessage message) {
            if (message.FolderId == this.Context.FolderId) {
                // Like the other button updates here, the change goes through
                // SilverDispatcher.Send, whatever thread delivers the message.
                SilverDispatcher.Send(() => {
                    this.btnSaveFolderData.IsEnabled = true;
                });
            }
        }

        public override void Close() {
            // Pairs with the subscription made in IntializeFolderSaveDataButtonPart and runs
            // before the base class closes the part.
            this.btnSaveFolderData.Click -= this.btnSaveFolderData_Click;
            base.Close();
        }
    }
}
