/*
 * Shows service catalog categories, the subfolders of one catalog folder, each as a
 * ServiceCatalogPanel filled with that category's items. Outside design mode, InitializePart
 * starts InitializeAsync, as do folder notifications that touch a shown category or the page's
 * folder. InitializeAsync loads the categories and all their items on a worker into subFolders and
 * catalogItems, then sends Bind to the dispatcher. Bind picks a layout from the style flags: old
 * or compact style spreads panels over up to five column stacks sized to the main grid's width;
 * otherwise BindServiceCatalog stacks them in one list, rebuilt on each size change.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Documents;
using System.Linq;
using System.Collections.Generic;
using NorbeTix.UI;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.Design.ConfigurationStorage;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Controls;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.ServiceLayer;
using NorbeTix.UI.LocalServices;
using System.ComponentModel;
using Welnotec.Editors;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.ServiceLayer.Services.ServiceCatalog;

namespace Welnotec.Components.Page.ServiceCatalog
{
    public partial class MultipleCategoryServiceCatalog : SilverPart
    {
        #region Part Properties

        /// <summary>
        /// Listeners are registered at construction, so folder messages can start a load whether or
        /// not InitializePart has run yet.
        /// </summary>
        public MultipleCategoryServiceCatalog()
        {
            InitializeComponent();

            Title = "Multiple Category Service Catalog";
            ComponentName = "Mutiple Category Service Catalog";

            SubscribeToNotificationBusEvents();
        }        

        /// <summary>
        /// Copied onto each panel at bind time; the setter raises no property change and does not
        /// rebind.
        /// </summary>
        private bool alwaysShowIcon = true;
        [PropertyClassification(0, "Always Show Icons", "Settings")]
        [WritableValue]
        public bool AlwaysShowIcons
        {
            get
            {
                return this.alwaysShowIcon;
            }

            set
            {
                this.alwaysShowIcon = value;
            }
        }
        
        #region old style properties
        /// <summary>
        /// Either this flag or UseCompactStyle selects the column layout in Bind; when both are
        /// set, every panel takes the old-style branch.
        /// </summary>
        private bool useOldStyle;
        [WritableValue]
        [PropertyClassification(10, "Old Style", "Style Info")]
        public bool UseOldStyle
        {
            get { return useOldStyle; }
            set
            {
                useOldStyle = value;
                OnPropertyChanged("UseOldStyle");
            }
        }

        private bool useCompactStyle;
        [PropertyClassification(11, "Compact Style", "Style Info")]
        [WritableValue]
        [BooleanPropertyHidden("UseOldStyle", true)]
        public bool UseCompactStyle
        {
            get { return useCompactStyle; }
            set
            {
                useCompactStyle = value;
                OnPropertyChanged("UseCompactStyle");
            }
        }
        #endregion
        #endregion

        #region Configured Properties

        /// <summary>
        /// The getter turns a null field into an empty array, so handlers can search it before any
        /// load; the worker replaces the field as a whole.
        /// </summary>
        [PropertyHidden]
        public SubFolderViewData[] SubFolders
        {
            get
            {
                return subFolders ?? new SubFolderViewData[0];
            }
            set
            {
                subFolders = value;
            }
        }

        SubFolderViewData[] subFolders;

        /// <summary>The catalog items of each category, loaded with the categories.</summary>
        Dictionary<SubFolderViewData, ServiceCatalogItem[]> catalogItems = new Dictionary<SubFolderViewData, ServiceCatalogItem[]>();
        #endregion

        #region SilverPart
        /// <summary>
        /// Both listeners use the folder bus, and each handler reloads only for a folder that is a
        /// loaded category or the page context's folder.
        /// </summary>
        protected override void SubscribeToNotificationBusEvents()
        {
            NotificationBusUtils.AddListener<FolderEntitiesChangedMessage>(this, KnownNotificationBuses.FolderNotificationBus, OnFolderEntitiesChanged);
            NotificationBusUtils.AddListener<FolderChangedMessage>(this, KnownNotificationBuses.FolderNotificationBus, OnFolderChanged);
        }

        void OnFolderEntitiesChanged(FolderEntitiesChangedMessage message)
        {
            // A match on a loaded category reloads even when Context is null; the context's folder
            // is compared only when a context exists.
            if (this.SubFolders.FirstOrDefault(folder => folder.FolderId == message.FolderId) != null ||
                (this.Context != null && this.Context.FolderId == message.FolderId))
            {
                InitializeAsync();
            }
        }

        void OnFolderChanged(FolderChangedMessage message)
        {
            if (message == null)
                return;
            if (SubFolders == null)
                return;
            // Unlike OnFolderEntitiesChanged, a missing Context ends here even when the folder is
            // a loaded category.
            if (this.Context == null)
                return;
            if (this.SubFolders.FirstOrDefault(folder => folder.FolderId == message.FolderId) != null ||
                this.Context.FolderId == message.FolderId)
            {
                InitializeAsync();
            }
        }

        public override void InitializePart(PageContext context)
        {
            base.InitializePart(context);            
            // Only Preview and Runtime load data; Design and any other state leave the part empty.
            switch (EnvironmentState)
            {
                case NorbeTix.UI.Core.FormDesignerModel.SilverEnvironmentState.Design:                   
                    break;
                case NorbeTix.UI.Core.FormDesignerModel.SilverEnvironmentState.Preview:
                case NorbeTix.UI.Core.FormDesignerModel.SilverEnvironmentState.Runtime:
                    InitializeAsync();
                    break;
            }
        }

        void InitializeAsync()
        {
            // Skips the request while the part reports busy, a flag the worker sets and the
            // completion delegate clears.
            if (IsBusy)
                return;
            LocalServicesHelper.ReportingThreadPool.RunAsync(
                delegate
                {
                    SetIsBusy(true);
                    // A null lookup result leaves an empty category list, so Bind draws nothing
                    // instead of failing on a null array.
                    var data = LocalServicesHelper.CachingService.GetFolderViewData("SERVICE CATALOG FOLDER");
                    this.subFolders = data != null ? data.SubFolders : new SubFolderViewData[0];
                    // Distinct drops repeated category entries, which ToDictionary would reject
                    // with an exception; items are fetched here on the worker, so Bind only reads
                    // the dictionary.
                    this.catalogItems = this.subFolders.Distinct().ToDictionary(folder => folder, folder => LoadCatalogItems(folder.FolderId));
                },
                delegate(System.ComponentModel.RunWorkerCompletedEventArgs args)
                {
                    if (args.Error != null)
                    {
                        // A failed load reports the error and skips Bind, so the panels already
                        // shown stay in place.
                        HandleException(args.Error);
                    }
                    else if (!args.Cancelled)
                    {
                        Action bind = () => Bind();
                        // Bind creates and attaches UI elements, so it goes through the dispatcher
                        // rather than running in this callback.
                        SilverDispatcher.Send(bind);
                    }
                    // Cleared after every outcome, error and cancel included, so later
                    // notifications can load again.
                    SetIsBusy(false);
                });
        }
  
        /// <summary>
        /// Snapshot of the main grid's columns taken on the first column-layout bind; each later
        /// bind restores from it because binding removes columns.
        /// </summary>
        private ColumnDefinition[] columnDefinitions;

        void Bind()
        {
            if (UseOldStyle || UseCompactStyle)
            {
                main.Visibility = Visibility.Visible;
                gridServiceCatalog.Visibility = Visibility.Collapsed;

                stack0.Children.Clear();
                stack1.Children.Clear();
                stack2.Children.Clear();
                stack3.Children.Clear();
                stack4.Children.Clear();

                if (columnDefinitions == null)
                    columnDefinitions = main.ColumnDefinitions.ToArray();
                main.ColumnDefinitions.Clear();
                foreach (var column in columnDefinitions)
                    main.ColumnDefinitions.Add(column);

                // One column per 300 pixels of current width, at least one; a 700-pixel width
                // gives 2.
                int count = Math.Max(1, (int)(main.ActualWidth / 300));
                int remove;
                int index;
                if (count < 5)
                {
                    // These two steps leave count unchanged; remove is how many of five columns to
                    // drop, and fewer categories raise it, so count 4 with 3 categories gives
                    // remove 2.
                    remove = 5 - count;
                    count = 5 - remove;

                    if (subFolders.Length < count)
                    {
                        remove = 5 - subFolders.Length;
                    }

                    // Columns are removed from the front, from index remove - 1 down to 0, and
                    // each bind starts again from the full set of columns.
                    for (index = remove - 1; index >= 0; index--)
                    {
                        // Removal stops once the grid holds exactly count columns; with count 2,
                        // remove 3 and five stored columns, indexes 2, 1 and 0 go and two remain.
                        if (this.main.ColumnDefinitions.Count != count || this.main.ColumnDefinitions.Count > count)
                        {
                            this.main.ColumnDefinitions.Remove(this.main.ColumnDefinitions[index]);
                        }
                    }
                }
                else if (count >= 5)
                {
                    // Wide grids are capped at five columns, one for each stack panel filled
                    // below.
                    count = 5;
                }

                // rep is the number of rows; panels fill row by row, so category i lands in stack
                // i modulo count, and 7 categories over 3 columns give rep 3 and stacks holding 3,
                // 2 and 2 panels.
                int rep = (int)Math.Ceiling((double)this.subFolders.Length / count);
                int folderIndex = 0;
                // Counts down the categories still to place; it ends the last partial row and
                // numbers the panels, so seven categories run from pnl_7 to pnl_1.
                int tmpLengthCalc = this.subFolders.Length;
                for (index = 0; index < rep; index++)
                {
                    for (int j = 0; j < count && tmpLengthCalc > 0; j++)
                    {
                        var panel = new ServiceCatalogPanel();
                        // Only the old-style branch sets a margin; the compact branch turns on
                        // UseCompactStyle after the items are shown.
                        if (UseOldStyle)
                        {
                            panel.MutipleCatergoryColoumSize = count;
                            panel.AlwaysShowIcons = this.AlwaysShowIcons;
                            panel.MinWidth = 300;
                            panel.SetValue(NameProperty, string.Format("pnl_{0}", tmpLengthCalc));
                            panel.Tag = this.subFolders[folderIndex];
                            panel.Margin = new Thickness(5, 5, 2, 2);
                            panel.UseOldStyle = this.UseOldStyle;
                            panel.ShowCatalogItems(ItemsOf(this.subFolders[folderIndex]));
                        }
                        else
                        {
                            panel.MutipleCatergoryColoumSize = count;
                            panel.AlwaysShowIcons = this.AlwaysShowIcons;
                            panel.MinWidth = 300;
                            panel.Tag = this.subFolders[folderIndex];
                            panel.UseOldStyle = this.UseOldStyle;
                            panel.ShowCatalogItems(ItemsOf(this.subFolders[folderIndex]));
                            panel.UseCompactStyle = true;
                            panel.SetValue(NameProperty, string.Format("pnl_{0}", tmpLengthCalc));
                        }
                        // j stays below count, which is at most five, so every panel reaches one
                        // of the five stacks.
                        if (j == 0)
                            stack0.Children.Add(panel);
                        if (j == 1)
                            stack1.Children.Add(panel);
                        if (j == 2)
                            stack2.Children.Add(panel);
                        if (j == 3)
                            stack3.Children.Add(panel);
                        if (j == 4)
                            stack4.Children.Add(panel);
                        
                        tmpLengthCalc--;
                        folderIndex++;
                    }
                }
            }
            else
            {
                BindServiceCatalog();
            }
        }

        private void BindServiceCatalog()
        {
            // The list layout ignores width: each category gets one panel with a column size of 1,
            // stacked in category order.
            main.Visibility = Visibility.Collapsed;
            gridServiceCatalog.Visibility = Visibility.Visible;
            stackServiceCatalog.Children.Clear();
            // The raw field is checked because this also runs from SizeChanged, which can fire
            // before any load has set it.
            if (subFolders != null)
            {
                for (int i = 0; i < subFolders.Length; i++)
                {
                    ServiceCatalogPanel panel = new ServiceCatalogPanel();
                    panel.MutipleCatergoryColoumSize = 1;
                    panel.AlwaysShowIcons = this.AlwaysShowIcons;
                    panel.MinWidth = 300;
                    panel.Tag = subFolders[i];
                    panel.UseOldStyle = this.UseOldStyle;
                    panel.ShowCatalogItems(ItemsOf(subFolders[i]));
                    stackServiceCatalog.Children.Add(panel);
                }                             
            }
        }

        /// <summary>
        /// The catalog items of a category folder, loaded as the workflow catalog loads them: the
        /// folder's item headers, then each item (with its icon). Runs on the worker.
        /// </summary>
        private static ServiceCatalogItem[] LoadCatalogItems(string folderId)
        {
            // A null header list counts as an empty folder, and headers whose item lookup returns
            // null are dropped, so the array holds no nulls.
            return (SilverServices.ServiceCatalogService.GetHeadersForCatalogItems(SilverServices.Context, folderId) ?? new EntityHeaderData[0])
                .Select(header => SilverServices.ServiceCatalogService.GetByID(SilverServices.Context, header.Id))
                .Where(item => item != null)
                .ToArray();
        }

        private ServiceCatalogItem[] ItemsOf(SubFolderViewData category)
        {
            ServiceCatalogItem[] items;
            // A category missing from the loaded dictionary gets an empty array, so its panel is
            // still drawn, just without items.
            return catalogItems.TryGetValue(category, out items) ? items : new ServiceCatalogItem[0];
        }

        private void SilverPart_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only the list layout is rebuilt on resize; the column layouts keep the column count
            // computed at their last Bind.
            if (!UseOldStyle && !UseCompactStyle)
                BindServiceCatalog();
        }
        #endregion
    }
}
