/*
 * Hosts a templated matrix view that shows a report's matrix output, together with a configuration
 * button. Sizing settings live in fields here. They are pushed into the matrix view when the
 * template is applied, and again whenever a setter changes a value while the view exists. Callers
 * assign MatrixSource and then call ShowMatrixOutput or Reset to bind or clear data. Selection
 * events raised by the view are routed to caller-supplied delegates, and the config button opens a
 * menu from ConfigureMenuBuilder. While ShowConfiguration is on, hover is tracked through
 * root-visual mouse moves to switch visual states, and ignoreMouseLeave freezes that state while a
 * menu is open.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using NorbeTix.UI.Controls.MiniWizard;
using NorbeTix.UI.Core;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Themes;
using DecisionsFramework.Design.Report.Matrix;
using Output = DecisionsFramework.Design.Report.Matrix.Output;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.SL;

namespace NorbeTix.UI.Controls.Matrix
{
    /// <summary>
    /// The template is expected to supply these two named parts; OnApplyTemplate looks both up by
    /// name and tolerates either being absent.
    /// </summary>
    [TemplatePartAttribute(Name = MatrixTemplatePart, Type = typeof(MatrixView))]
    [TemplatePartAttribute(Name = ConfigButtonTemplatePart, Type = typeof(MatrixView))]
    public class MatrixOutputHost : Control, INotifyPropertyChanged
    {
        private const string MatrixTemplatePart = "PART_Matrix";
        private const string ConfigButtonTemplatePart = "PART_ConfigButton";

        /// <summary>
        /// The matrix view stays null until OnApplyTemplate finds PART_Matrix, which is why most
        /// members check it before use.
        /// </summary>
        private MatrixView matrix;
        private Button configButton;

        public static readonly DependencyProperty HasDataProperty =
            DependencyProperty.Register("HasData", typeof(bool), typeof(MatrixOutputHost), new PropertyMetadata(false));

        public static readonly DependencyProperty IsDataLoadedProperty =
            DependencyProperty.Register("IsDataLoaded", typeof(bool), typeof(MatrixOutputHost), new PropertyMetadata(false));

        public static readonly DependencyProperty IsBusyProperty =
            DependencyProperty.Register("IsBusy", typeof(bool), typeof(MatrixOutputHost), new PropertyMetadata(false));

        /// <summary>
        /// Besides its change callback, this flag decides whether OnMouseEnter and OnMouseLeave
        /// track hover at all.
        /// </summary>
        public static readonly DependencyProperty ShowConfigurationProperty =
            DependencyProperty.Register("ShowConfiguration", typeof(bool), typeof(MatrixOutputHost), new PropertyMetadata(false, OnShowConfigurationChanged));

        public bool HasData
        {
            get { return (bool)(GetValue(HasDataProperty)); }
            set { SetValue(HasDataProperty, value); }
        }

        public bool IsDataLoaded
        {
            get { return (bool)(GetValue(IsDataLoadedProperty)); }
            set { SetValue(IsDataLoadedProperty, value); }
        }

        public bool IsBusy
        {
            get { return (bool)(GetValue(IsBusyProperty)); }
            set { SetValue(IsBusyProperty, value); }
        }

        public bool ShowConfiguration
        {
            get { return (bool)(GetValue(ShowConfigurationProperty)); }
            set { SetValue(ShowConfigurationProperty, value); }
        }

        /// <summary>
        /// Mirrors the new value onto the matrix's ShowRemoveControl. If the template is not
        /// applied yet, OnApplyTemplate copies the current value across later.
        /// </summary>
        private static void OnShowConfigurationChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var host = o as MatrixOutputHost;
            if (host != null)
            {
                if (host.matrix != null)
                    host.matrix.ShowRemoveControl = (bool) e.NewValue;
            }
        }

        /// <summary>
        /// The view gets these starting values (42 wide, 21 high) unless a caller changes them; the
        /// desired sizes start at 0.
        /// </summary>
        private MatrixCellSizeMode columnSizeMode = MatrixCellSizeMode.Auto;
        private double minimumColumnWidth = 42;
        private double columnDesiredWidth;

        private MatrixCellSizeMode rowSizeMode = MatrixCellSizeMode.Auto;
        private double minimumRowHeight = 21;
        private double rowDesiredHeight;

        private MatrixCellSizeMode itemSizeMode;
        private double itemWidth;
        private double itemHeight;

        /// <summary>
        /// Starts at one item per intersection cell.
        /// </summary>
        private int itemsAcrossIntersection = 1;

        public ReportViewContext ReportViewContext { get; set; }
        public Output MatrixSource { get; set; }
        /// <summary>
        /// There is no stored copy here; reads and writes go straight to the matrix view, so this
        /// needs OnApplyTemplate to have found PART_Matrix first.
        /// </summary>
        public Action<DataDimension> ShowRowDimensionHandler
        {
            get
            {
                return matrix.ShowRowDimensionHandler;
            }
            set
            {
                matrix.ShowRowDimensionHandler = value;
            }
        }
        public Action<DataDimension> HideRowDimensionHandler
        {
            get
            {
                return matrix.HideRowDimensionHandler;
            }
            set
            {
                matrix.HideRowDimensionHandler = value;
            }
        }

        public Action<DataDimension> ShowColumnDimensionHandler
        {
            get
            {
                return matrix.ShowColumnDimensionHandler;
            }
            set
            {
                matrix.ShowColumnDimensionHandler = value;
            }
        }
        public Action<DataDimension> HideColumnDimensionHandler
        {
            get
            {
                return matrix.HideColumnDimensionHandler;
            }
            set
            {
                matrix.HideColumnDimensionHandler = value;
            }
        }

        /// <summary>
        /// These are caller-supplied callbacks; when one is left null, the matching action is
        /// simply skipped.
        /// </summary>
        public Action<IntersectionData> CellDataLoader;
        public Func<IntersectionDisplayData, IContextMenuItemsLoader> CellItemDataLoader;
        public Func<UIElement, IMiniWizardPanel> WizardHandler;
        public Func<Action, ContextMenuView> ConfigureMenuBuilder;

        /// <summary>
        /// Holds the hover state last applied, so that mouse moves only trigger a visual-state
        /// change when it actually flips.
        /// </summary>
        private bool isMouseOver;
        /// <summary>
        /// This is true while a config or cell menu is open, so moving the pointer onto the menu
        /// does not count as leaving the host.
        /// </summary>
        private bool ignoreMouseLeave;
        /// <summary>
        /// The weak listener on the root visual's MouseMove keeps the application root from holding
        /// this host alive.
        /// </summary>
        private WeakEventListener<MatrixOutputHost, object, MouseEventArgs> rootMouseHandler;

        public MatrixCellSizeMode ColumnSizeMode
        {
            get
            {
                return this.columnSizeMode;
            }
            set
            {
                // The equality check skips the push to the view and the PropertyChanged
                // notification when nothing changed. The other sizing setters follow the same
                // pattern.
                if (this.columnSizeMode == value) return;
                this.columnSizeMode = value;

                if (matrix != null)
                    matrix.ColumnSizeMode = this.columnSizeMode;

                this.OnPropertyChanged("ColumnSizeMode");
            }
        }

        public double MinimumColumnWidth
        {
            get
            {
                return this.minimumColumnWidth;
            }
            set
            {
                if (this.minimumColumnWidth == value) return;
                this.minimumColumnWidth = value;

                if (matrix != null)
                    matrix.MinimumColumnWidth = this.minimumColumnWidth;

                this.OnPropertyChanged("MinimumColumnWidth");
            }
        }

        public double ColumnDesiredWidth
        {
            get
            {
                return this.columnDesiredWidth;
            }
            set
            {
                if (this.columnDesiredWidth == value) return;
                this.columnDesiredWidth = value;

                if (matrix != null)
                    matrix.ColumnDesiredWidth = this.columnDesiredWidth;


                this.OnPropertyChanged("ColumnDesiredWidth");
            }
        }

        public MatrixCellSizeMode RowSizeMode
        {
            get
            {
                return this.rowSizeMode;
            }
            set
            {
                if (this.rowSizeMode == value) return;
                this.rowSizeMode = value;

                if (matrix != null)
                    matrix.RowSizeMode = this.rowSizeMode;

                this.OnPropertyChanged("RowSizeMode");
            }
        }

        public double MinimumRowHeight
        {
            get
            {
                return this.minimumRowHeight;
            }
            set
            {
                if (this.minimumRowHeight == value) return;
                this.minimumRowHeight = value;

                if (matrix != null)
                    matrix.MinimumRowHeight = this.minimumRowHeight;

                this.OnPropertyChanged("MinimumRowHeight");
            }
        }

        public double RowDesiredHeight
        {
            get
            {
                return this.rowDesiredHeight;
            }
            set
            {
                if (this.rowDesiredHeight == value) return;
                this.rowDesiredHeight = value;
                if (matrix != null)
                    matrix.RowDesiredHeight = this.rowDesiredHeight;

                this.OnPropertyChanged("RowDesiredHeight");
            }
        }

        /// <summary>
        /// This is a plain flag with no change notification; the menu handlers also set the backing
        /// field directly.
        /// </summary>
        public bool IgnoreMouseLeave
        {
            get
            {
                return this.ignoreMouseLeave;
            }
            set
            {
                this.ignoreMouseLeave = value;
            }
        }

        /// <summary>
        /// The item sizing values reach the matrix view in OnApplyTemplate.
        /// </summary>
        public MatrixCellSizeMode ItemSizeMode
        {
            get
            {
                return this.itemSizeMode;
            }
            set
            {
                if (this.itemSizeMode == value) return;
                this.itemSizeMode = value;
                this.OnPropertyChanged("ItemSizeMode");
            }
        }

        public double ItemWidth
        {
            get
            {
                return this.itemWidth;
            }
            set
            {
                if (this.itemWidth == value) return;
                this.itemWidth = value;
                this.OnPropertyChanged("ItemWidth");
            }
        }

        public double ItemHeight
        {
            get
            {
                return this.itemHeight;
            }
            set
            {
                if (this.itemHeight == value) return;
                this.itemHeight = value;
                this.OnPropertyChanged("ItemHeight");
            }
        }

        public int ItemsAcrossIntersection
        {
            get
            {
                return this.itemsAcrossIntersection;
            }
            set
            {
                if (this.itemsAcrossIntersection == value) return;
                this.itemsAcrossIntersection = value;

                if (matrix != null)
                    matrix.ItemsAcrossIntersection = this.itemsAcrossIntersection;

                this.OnPropertyChanged("ItemsAcrossIntersection");
            }
        }

        public MatrixOutputHost()
        {
            // Selects the themed style registered under this key, which in turn supplies the
            // template containing the named parts.
            ThemeManager.SetStyleKey(this, "MatrixOutputHost");
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Unhooks the previous template's view before re-reading the part, so that
            // re-templating leaves no handlers on the old view and no double subscriptions.
            if (matrix != null)
            {
                matrix.IntersectionDataSelected -= new MatrixView.IntersectionDataSelectedEventHandler(OnMatrixCellChecked);
                matrix.IntersectionItemSelected -= new MatrixView.IntersectionItemSelectedEventHandler(OnIntersectionDisplayDataSelected);
            }

            this.matrix = (MatrixView)this.GetTemplateChild(MatrixTemplatePart);

            if (matrix != null)
            {
                matrix.IntersectionDataSelected += new MatrixView.IntersectionDataSelectedEventHandler(OnMatrixCellChecked);
                matrix.IntersectionItemSelected += new MatrixView.IntersectionItemSelectedEventHandler(OnIntersectionDisplayDataSelected);
                //set sizing level values
                this.matrix.ColumnSizeMode = this.columnSizeMode;
                this.matrix.MinimumColumnWidth = this.minimumColumnWidth;
                this.matrix.ColumnDesiredWidth = this.columnDesiredWidth;
                this.matrix.RowSizeMode = this.rowSizeMode;
                this.matrix.MinimumRowHeight = this.minimumRowHeight;
                this.matrix.RowDesiredHeight = this.rowDesiredHeight;
                this.matrix.ItemSizeMode = this.itemSizeMode;
                this.matrix.ItemWidth = this.itemWidth;
                this.matrix.ItemHeight = this.itemHeight;
                this.matrix.ItemsAcrossIntersection = this.itemsAcrossIntersection;
                // The remove control follows the configuration flag, matching what
                // OnShowConfigurationChanged does after templating.
                this.matrix.ShowRemoveControl = ShowConfiguration;
            }


            // Applies the same unhook-then-rehook order to the config button's Click handler.
            if (configButton != null)
                configButton.Click -= new RoutedEventHandler(this.OnConfigButtonClick);
            
            configButton = (Button)this.GetTemplateChild(ConfigButtonTemplatePart);


            if (configButton != null)
                configButton.Click += new RoutedEventHandler(this.OnConfigButtonClick);
        }
      
        /// <summary>
        /// Clearing the local Data value lets the view fall back to its default, and both flags
        /// drop back so the template can show its no-data state.
        /// </summary>
        public void Reset()
        {
            if(this.matrix != null)
                this.matrix.ClearValue(MatrixView.DataProperty);

            this.IsDataLoaded = false;
            this.HasData = false;
        }

        /// <summary>
        /// IsDataLoaded becomes true even with no source. HasData needs at least one intersection:
        /// for example, a source with an empty IntersectionData array gives IsDataLoaded true and
        /// HasData false.
        /// </summary>
        public void ShowMatrixOutput()
        {
            this.IsDataLoaded = true;

            this.HasData = MatrixSource != null && MatrixSource.IntersectionData.Length > 0;

            if (this.matrix != null)
                this.matrix.SetValue(MatrixView.DataProperty, MatrixSource);
        }

        /// <summary>
        /// Builds a window title from the full parent chains of the cell's column and row, then
        /// opens the given rows in the designer's data browser. A null intersection does nothing.
        /// </summary>
        public void ShowCellData(IntersectionData intersection, ReportRow[] rows)
        {
            if (intersection == null) return;

            var colName = intersection.Column.Name;
            var colParent = intersection.Column.Parent;
            // Each ancestor is prepended, so a column "East" whose parent is "Region" becomes
            // "Region > East".
            while (colParent != null)
            {
                colName = colParent.Name + " > " + colName;
                colParent = colParent.Parent;
            }

            var rowName = intersection.Row.Name;
            var rowParent = intersection.Row.Parent;
            while (rowParent != null)
            {
                rowName = rowParent.Name + " > " + rowName;
                rowParent = rowParent.Parent;
            }

            // Blank parts are dropped. For example, column "Region > East" and row "Total" give
            // "Region > East x Total data", while a blank column name gives "Total data".
            var windowTitle = string.Format("{0}{1} data", string.IsNullOrWhiteSpace(colName) ? string.Empty : string.Format("{0} x ", colName), string.IsNullOrWhiteSpace(rowName) ? string.Empty : rowName);

            // Columns, groups and sorts come from the report configuration, and subtotals come
            // from ReportViewContext, so ReportViewContext must be set before this call.
            LocalServicesHelper.DesignerService.BrowseData(
                 windowTitle
                , ReportViewContext.Configuration.Columns
                , rows.AsEnumerable()
                , ReportViewContext.Configuration.Groups
                , ReportViewContext.Configuration.Sorts
                , ReportViewContext.SubTotals
                );
        }

        /// <summary>
        /// First hands the clicked button to WizardHandler, if one is set, and then shows the menu
        /// built by ConfigureMenuBuilder, if any.
        /// </summary>
        private void OnConfigButtonClick(object sender, RoutedEventArgs e)
        {
            if (WizardHandler != null)
            {
                IMiniWizardPanel panel = WizardHandler(sender as UIElement);

            }
            if (ConfigureMenuBuilder != null)
            {

                // The callback passed to the builder clears ignoreMouseLeave, so hover tracking
                // can resume once the menu's owner invokes it.
                var menu = ConfigureMenuBuilder(() => ignoreMouseLeave = false);
                if (menu != null)
                {
                    menu.ShowAtBottom(sender as UIElement);
                    // Freezes hover state while the menu is shown below the button.
                    this.ignoreMouseLeave = true;

                }
            }

        }

        /// <summary>
        /// Only intersections with a computed value are forwarded; empty cells produce no load
        /// request.
        /// </summary>
        private void OnMatrixCellChecked(IntersectionData intersection)
        {
            if (intersection != null && CellDataLoader != null && intersection.ComputedValue.HasValue)
                CellDataLoader(intersection);
        }

        /// <summary>
        /// Opens a context menu to the right of the selected item. The menu starts with a "loading
        /// actions..." placeholder, which the loader returned by CellItemDataLoader fills in.
        /// </summary>
        private void OnIntersectionDisplayDataSelected(RichCellItem item)
        {
            if (item == null) return;
            if (CellItemDataLoader== null) return;

            // The item's DataContext is passed through an as-cast, so a context of another type
            // reaches the delegate as null.
            var menuLoader = CellItemDataLoader(item.DataContext as IntersectionDisplayData);

            if (menuLoader != null)
            {
                var menu = new ContextMenuView(new ContextMenuPlaceholderItem[] { new ContextMenuPlaceholderItem(menuLoader, "loading actions...") })
                    {
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalAlignment = VerticalAlignment.Top,
                        AutoCloseMenu = true,
                        AutoHideMenu = true,
                        Highlighted = true
                    };

                // The chained assignment marks the item as showing a menu and freezes hover
                // tracking in one step.
                item.IsMenuVisible = this.ignoreMouseLeave = true;

                menu.ShowAtRight(item);

                // When the menu hides, both flags are undone, which re-enables hover tracking and
                // resets the item.
                menu.MenuHidden += (sender, e) =>
                    {
                        item.IsMenuVisible = this.ignoreMouseLeave = false;
                    };
            }



        }

        /// <summary>
        /// Maps the stored hover flag onto the MouseOver or Normal visual state, with transitions.
        /// </summary>
        private void UpdateVisualState()
        {
            if (isMouseOver)
            {
                VisualStateManager.GoToState(this, "MouseOver", true);
            }
            else
            {
                VisualStateManager.GoToState(this, "Normal", true);
            }
        }

        /// <summary>
        /// Any existing listener is detached first, so repeated mouse-enters do not stack handlers
        /// on the root visual. The detach action unsubscribes from the same root event.
        /// </summary>
        private void AttachToVisualRootEvents()
        {
            if (this.rootMouseHandler != null)
            {
                this.rootMouseHandler.Detach();
                this.rootMouseHandler = null;
            }
            rootMouseHandler = new WeakEventListener<MatrixOutputHost, Object, MouseEventArgs>(this);

            rootMouseHandler.OnEventAction = (instance, source, eventArgs) => instance.OnRootVisualMouseMove(source, eventArgs);
            rootMouseHandler.OnDetachAction = (weakEventListener) => Application.Current.RootVisual.MouseMove -= weakEventListener.OnEvent;
            Application.Current.RootVisual.MouseMove += rootMouseHandler.OnEvent;
        }

        private void DetachFromVisualRootEvents()
        {
            if (this.rootMouseHandler != null)
            {
                this.rootMouseHandler.Detach();
                this.rootMouseHandler = null;
            }
        }

        /// <summary>
        /// Hit-tests the config button first and the matrix second. Leaving goes to the MouseOut
        /// state, while entering goes through UpdateVisualState to MouseOver; nothing changes while
        /// a menu has frozen tracking.
        /// </summary>
        private void OnRootVisualMouseMove(object sender, MouseEventArgs e)
        {
            if (ignoreMouseLeave)
                return;

            var globalPoint = new GlobalPoint(e);
            // If there is no config button, the pointer counts as over the host and the matrix is
            // not hit-tested.
            var isMouseOver = true;

            if (configButton != null)
            {
                isMouseOver = globalPoint.IsInside(configButton);
            }
            if (!isMouseOver)
            {
                isMouseOver = matrix.PointIsInside(globalPoint);
            }

            if (this.isMouseOver != isMouseOver)
            {
                if (this.isMouseOver && !isMouseOver)
                {
                    this.isMouseOver = isMouseOver;
                    VisualStateManager.GoToState(this, "MouseOut", true);
                }
                else
                {
                    this.isMouseOver = isMouseOver;

                    UpdateVisualState();
                }
            }
        }

        /// <summary>
        /// Hover tracking starts only while ShowConfiguration is true. From then on, root-visual
        /// mouse moves decide the state, because they keep reporting after the pointer leaves this
        /// control's bounds.
        /// </summary>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            if (ShowConfiguration)
            {
                this.isMouseOver = true;
                UpdateVisualState();
                this.AttachToVisualRootEvents();
            }

        }

        /// <summary>
        /// Stops root tracking and returns to Normal, unless a menu is open or configuration is
        /// hidden.
        /// </summary>
        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (!ignoreMouseLeave && ShowConfiguration)
            {
                this.DetachFromVisualRootEvents();

                this.isMouseOver = false;

                UpdateVisualState();
            }
        }

        /// <summary>
        /// Called from a background thread, it re-sends itself to the UI thread, so the error popup
        /// is always shown from the UI thread.
        /// </summary>
        public void HandleException(Exception ex)
        {
            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.Send<Exception>(this.HandleException, ex);
            }
            else
                SilverErrorPopup.ShowExeption(ex);
        }

        /// <summary>
        /// Off the UI thread the write is queued with BeginInvoke, so IsBusy changes later rather
        /// than before this method returns.
        /// </summary>
        public void SetIsBusy(bool value)
        {
            if (this.Dispatcher.CheckAccess())
            {
                this.IsBusy  = value;
            }
            else
            {
                SilverDispatcher.BeginInvoke(this, () => this.IsBusy = value);
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises change notifications for the plain CLR properties only; the dependency properties
        /// such as HasData and IsBusy do not pass through here.
        /// </summary>
        private void OnPropertyChanged(String propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion INotifyPropertyChanged Members

    }
}
