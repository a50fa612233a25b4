/*
 * Builds a bar of folder navigation buttons from the configured Folders list. Setting Folders
 * raises a property change that rebuilds both button panels in UpdateFolders. Entries are grouped
 * by button type: primary entries become plain buttons, secondary entries become buttons flagged
 * first or last for edge styling, and menu entries are gathered behind one fixed "All" button that
 * opens a context menu. A button click or a menu choice ends in NavigateToFolder, which opens the
 * target folder in the current view or in a window. GetElementUsages gathers the usages of each
 * non-null entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using DecisionsFramework;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Flow.Service.LogEntries;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using System.ComponentModel;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Forms;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI;
using DecisionsFramework.ServiceLayer.Services.Folder.BusinessLogging;
using DecisionsFramework.Design.Common;
using DecisionsFramework.Design.Flow.Service.Debugging;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.ExtensionMethods;
using DecisionsFramework.Design.UrlNavigationSystem;
using DecisionsFramework.Design.UrlNavigationSystem.Configuration;
using DecisionsFramework.Design.ContextData;
using DecisionsFramework.Security.RightsManagment.ObjectRights;
using NorbeTix.UI.Controls.RichText;
using DecisionsFramework.Design;

namespace Welnotec.Components.Page
{
    public partial class FoldersBar : SilverFormComponentBase, IElementLinkProvider
    {
        GotoFolder[] folders;

        /// <summary>
        /// The setter raises the change notification even when the same array is assigned again, so
        /// every assignment rebuilds the bar.
        /// </summary>
        [PropertyClassification(30, "Folders", new string[] { "Display Info" })]
        [WritableValue]
        public GotoFolder[] Folders
        {
            get
            {
                return folders;
            }
            set
            {
                folders = value;
                OnPropertyChanged("Folders");
            }
        }

        /// <summary>
        /// Null Folders gives an empty result; null entries are skipped, and a null usage array
        /// from an entry counts as empty.
        /// </summary>
        public DecisionsFramework.Design.ElementUsageData[] GetElementUsages()
        {
            List<DecisionsFramework.Design.ElementUsageData> ret = new List<DecisionsFramework.Design.ElementUsageData>();

            foreach (GotoFolder gotoFolder in (this.Folders ?? new GotoFolder[0]))
            {
                if (gotoFolder == null)
                    continue;

                ret.AddRange(gotoFolder.GetElementUsages() ?? new DecisionsFramework.Design.ElementUsageData[0]);
            }
            return ret.ToArray();
        }

        public FoldersBar()
        {
            InitializeComponent();
            this.ComponentName = "Folders Bar";
        }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);

            if (e.PropertyName == "Folders")
            {
                this.UpdateFolders();
            }
        }

        /// <summary>
        /// In design mode the layout ignores clicks, so the buttons cannot navigate in the
        /// designer.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            if (IsInDesignMode)
                LayoutRoot.IsHitTestVisible = false;
        }

        /// <summary>
        /// Both panels are cleared first, so each rebuild starts from an empty bar. hasFooder
        /// records whether any Menu entry exists, so secondary buttons can leave the closing edge
        /// to the All button.
        /// </summary>
        private void UpdateFolders()
        {
            primaryContainer.Children.Clear();
            secondaryContainer.Children.Clear();
            bool hasFooder = false;
            bool hasSecondary = false;

            GotoFolder[] folders = this.folders ?? new GotoFolder[0];

            // Checked on the full list, before entries with blank ButtonText are dropped.
            if (folders.Any(a => a.Type == FolderButtonType.Menu))
            {
                hasFooder = true;
            }

            // Each group holds a single Type, so the Menu/Primary/Secondary checks below select
            // the branch by that type.
            var groupedButtons = folders.Where(a => !String.IsNullOrWhiteSpace(a.ButtonText)).GroupBy(a => a.Type);
            // Created on every rebuild, but added to the bar only if a Menu group fills its
            // Folders.
            FolderButton all = new FolderButton();

            foreach (var group in groupedButtons)
            {
                // Buttons and menu items appear in ascending SortIndex within their type.
                var orderedGroup = group.ToArray().OrderBy(a => a.SortIndex);
                if (orderedGroup.Any(a => a.Type == FolderButtonType.Menu))
                {
                    all.Folders = orderedGroup.ToArray();
                    all.IsFirst = false;
                    all.IsLast = true;
                    all.Tag = "All";
                    all.Style = this.Resources["FolderButtonAllStyle"] as Style;
                    all.Click += btnAll_Click;
                }
                else if (orderedGroup.All(a => a.Type == FolderButtonType.Primary))
                {
                    foreach (GotoFolder folder in orderedGroup)
                    {
                        if (String.IsNullOrEmpty(folder.ButtonText))
                        { continue; }
                        if (folder.Type == FolderButtonType.Primary)
                        {
                            FolderButton button = new FolderButton();
                            button.Content = folder.ButtonText;
                            button.Tag = folder;
                            button.Click += btn_Click;
                            button.Style = this.Resources["FolderButtonStyle"] as Style;
                            primaryContainer.Children.Add(button);
                        }
                    }
                }
                else if (orderedGroup.All(a => a.Type == FolderButtonType.Secondary))
                {
                    hasSecondary = true;
                    // Edge flags by position: with three secondary buttons and no Menu entry, the
                    // first gets IsFirst, the middle gets neither and the last gets IsLast. With a
                    // Menu entry present, the last gets neither, because the All button closes the
                    // row. A single button with no Menu entry gets both flags.
                    int selectedItemCount = orderedGroup.Count();

                    for (int i = 0; i < orderedGroup.Count(); i++)
                    {
                        GotoFolder folder = orderedGroup.ToArray()[i];
                        if (folder.Type == FolderButtonType.Secondary)
                        {
                            FolderButton button = new FolderButton();
                            button.Style = this.Resources["FolderButtonSecondaryStyle"] as Style;
                            button.Content = folder.ButtonText;
                            button.Tag = folder;

                            if (selectedItemCount == 1 && !hasFooder)
                            {
                                button.IsFirst = true;
                                button.IsLast = true;
                            }
                            else if (i == 0)
                            {
                                button.IsFirst = true;
                                button.IsLast = false;
                            }
                            else if (i == selectedItemCount - 1 && !hasFooder)
                            {
                                button.IsFirst = false;
                                button.IsLast = true;
                            }
                            else
                            {
                                button.IsLast = false;
                                button.IsFirst = false;
                            }
                            button.Click += btn_Click;
                            secondaryContainer.Children.Add(button);
                        }
                    }
                }
            }

            // The All button is added after the secondary buttons, so it ends that panel. With no
            // secondary buttons it stands alone and takes both edge flags; otherwise it keeps
            // IsFirst false and IsLast true from the group setup.
            if (all.Folders != null && (all.Folders.Length > 0))
            {
                if (!hasSecondary)
                {
                    all.IsFirst = true;
                    all.IsLast = true;
                }
                FolderBarPanel.SetIsFixed(all, true);
                secondaryContainer.Children.Add(all);
            }
        }

        /// <summary>
        /// A new menu is built on each click: one item per Menu entry, in SortIndex order, each
        /// tagged with its GotoFolder and anchored to the clicked button.
        /// </summary>
        void btnAll_Click(object sender, RoutedEventArgs e)
        {
            FolderButton folderButton = (FolderButton)sender;
            GotoFolder[] folders = folderButton.Folders;

            List<ContextMenuItem> contextMenuItems = new List<ContextMenuItem>();

            foreach (var folder in folders)
            {
                contextMenuItems.Add(new ContextMenuItem(folder.ButtonText, NavigateToFolder) { Tag = folder });
            }
            var cm = new ContextMenuView(contextMenuItems);

            cm.StickTo = GlobalRelativePoint.Create((Button)sender, Double.NaN, Double.NaN, 0, Double.NaN);
            cm.HasLeftConnector = true;
            cm.Highlighted = true;
            cm.HasIcons = true;
            cm.HorizontalAlignment = HorizontalAlignment.Left;
            cm.VerticalAlignment = VerticalAlignment.Bottom;
            cm.AutoCloseMenu = cm.AutoHideMenu = true;
            cm.Show();

        }
        /// <summary>
        /// Tag holds the GotoFolder assigned in UpdateFolders.
        /// </summary>
        void btn_Click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            GotoFolder folder = (GotoFolder)btn.Tag;
            NavigateToFolder(folder);


        }

        /// <summary>
        /// Null entries are ignored. ShowInWindow chooses a window or the current view, and
        /// AlternativeViews is passed only in the window case. A non-empty PageName picks the
        /// overload that names the page. For example, ShowInWindow false with PageName "Summary"
        /// calls OpenFolder with "Summary".
        /// </summary>
        private void NavigateToFolder(GotoFolder gotoFolder)
        {
            if (gotoFolder != null)
            {
                if (gotoFolder.ShowInWindow)
                {
                    if (String.IsNullOrEmpty(gotoFolder.PageName))
                        LocalServicesHelper.NavigationService.OpenFolderInWindow(gotoFolder.Folder, gotoFolder.AlternativeViews, new DataPair[0]);
                    else
                        LocalServicesHelper.NavigationService.OpenFolderInWindow(gotoFolder.Folder, gotoFolder.PageName, gotoFolder.AlternativeViews, new DataPair[0]);
                }
                else
                {
                    if (String.IsNullOrEmpty(gotoFolder.PageName))
                        LocalServicesHelper.NavigationService.OpenFolder(gotoFolder.Folder, new DataPair[0]);
                    else
                        LocalServicesHelper.NavigationService.OpenFolder(gotoFolder.Folder, gotoFolder.PageName, new DataPair[0]);
                }
            }
        }

        /// <summary>
        /// Menu items created in btnAll_Click carry their GotoFolder in Tag.
        /// </summary>
        void NavigateToFolder(ContextMenuItem item)
        {
            this.NavigateToFolder((GotoFolder)item.Tag);
        }
    }
}
