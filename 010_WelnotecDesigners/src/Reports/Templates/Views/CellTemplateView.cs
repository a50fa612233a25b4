/*
 * Shows one cell of a table template and the menus that change it. When Model is set, the view
 * moves its listeners from the old model's Items and PropertyChanged to the new one's, then
 * rebuilds its Presenter panel with one CellDataTemplateView per item, ordered by Index.
 * OnApplyTemplate finds the template parts and gets the TableTemplateDesigner through
 * GetProvidedStuff. Adding items, moving the cell, inserting rows or columns and opening editors
 * are all handed to that designer. Computed properties such as AddLinkText have no notifications
 * of their own, so RefreshView raises PropertyChanged for them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Specialized;

using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;
using NorbeTix.UI.Controls;
using NorbeTix.UI;
using System.Windows.Controls.Primitives;
using NorbeTix.UI.Providers;

namespace Welnotec.Designers.Reports.Templates.Views
{
    public partial class CellTemplateView : ContentControl, INotifyPropertyChanged
    {
        /// <summary>
        /// The change callback rewires model listeners and then re-renders, and it accepts null for
        /// either the old or the new model.
        /// </summary>
        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register(
            "Model", typeof(CellTemplateModel), typeof(CellTemplateView), new PropertyMetadata(null, OnModelChanged));

        public static readonly DependencyProperty HasRowControlsProperty = DependencyProperty.Register(
            "HasRowControls", typeof(bool), typeof(CellTemplateView), new PropertyMetadata(false));

        public static readonly DependencyProperty HasColumnControlsProperty = DependencyProperty.Register(
            "HasColumnControls", typeof(bool), typeof(CellTemplateView), new PropertyMetadata(false));

        /// <summary>
        /// Fallback indexes used by Row and Column only while no Model is set. Once a model is
        /// present, its values win and these are ignored.
        /// </summary>
        private int column;
        private int row;
        private ButtonBase addNewItemButton;
        private Panel presenter;
        private Grid gridPresenter;
        /// <summary>
        /// Located in OnApplyTemplate. Until it is set, each designer-backed property returns false
        /// and each designer action is skipped.
        /// </summary>
        private TableTemplateDesigner designer;
        /// <summary>
        /// Backs IsAvailable. CellHasItems stays false while this is false, even if the model holds
        /// items.
        /// </summary>
        private bool isAvailable;

        public CellTemplateView()
        {
            InitializeComponent();
        }

        private static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = d as CellTemplateView;
            if (view != null)
            {
                // Listeners are moved before Render so later changes to the new model reach this
                // view. Render does nothing until the template has supplied the presenter.
                view.OnModelChanged(e.OldValue as CellTemplateModel, e.NewValue as CellTemplateModel);
                view.Render();
            }
        }

        public CellTemplateModel Model
        {
            get { return (CellTemplateModel)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }

        public bool HasRowControls
        {
            get { return (bool)GetValue(HasRowControlsProperty); }
            set { SetValue(HasRowControlsProperty, value); }
        }

        public bool HasColumnControls
        {
            get { return (bool)GetValue(HasColumnControlsProperty); }
            set { SetValue(HasColumnControlsProperty, value); }
        }
        
        public int Row
        {
            get { return Model != null ? Model.Row : row; }
            set { row = value; }
        }

        public int Column
        {
            get { return Model != null ? Model.Column : column; }
            set { column = value; }
        }

        /// <summary>
        /// Without a model the span reads as 1 and any set is dropped, so the value is kept
        /// nowhere.
        /// </summary>
        public int RowSpan
        {
            get { return Model != null ? Model.RowSpan : 1; }
            set { if (Model != null) Model.RowSpan = value; }
        }

        public int ColumnSpan
        {
            get { return Model != null ? Model.ColumnSpan : 1; }
            set { if (Model != null) Model.ColumnSpan = value; }
        }
        
        /// <summary>
        /// Needs availability, a model and at least one item. For example, 2 items with IsAvailable
        /// false gives false, which makes AddLinkText "[+]" and leaves out the Edit menu entry.
        /// </summary>
        public bool CellHasItems
        {
            get { return IsAvailable && Model != null && Model.Items.Count > 0; }
        }

        public bool IsFirstControlRow
        {
            get { return Model != null ? Model.IsFirstRow : Row == 0; }
        }

        public bool IsFirstControlColumn
        {
            get { return Model != null ? Model.IsFirstColumn : Column == 0; }
        }

        /// <summary>
        /// These four values come from the designer for the current Row or Column, so they can
        /// change without any change here. RefreshView is what announces them again.
        /// </summary>
        public bool ShowRowEditControl
        {
            get { return designer != null ? designer.CanEditRow(Row) : false; }
        }

        public bool ShowColumnEditControl
        {
            get { return designer != null ? designer.CanEditColumn(Column) : false; }
        }

        public bool IsRowConfigured
        {
            get { return designer != null ? designer.IsRowConfigured(Row) : false; }
        }

        public bool IsColumnConfigured
        {
            get { return designer != null ? designer.IsColumnConfigured(Column) : false; }
        }

        public string AddLinkText
        {
            get { return CellHasItems ? "[..]" : "[+]"; }
        }

        public bool IsAvailable
        {
            get
            {
                return isAvailable;
            }
            set
            {
                if (isAvailable != value)
                {
                    isAvailable = value;
                    OnPropertyChanged("IsAvailable");
                }
            }
        }

        /// <summary>
        /// A Model set before the template was applied could not render without the presenter. So
        /// once the parts and the designer are found, the cell is rendered and the bindings are
        /// refreshed.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            addNewItemButton = this.GetTemplateChild("AddNewItemButton") as ButtonBase;
            presenter = this.GetTemplateChild("Presenter") as Panel;
            designer = NorbeTix.UI.Extenders.GetProvidedStuff<TableTemplateDesigner>(this);
            gridPresenter = this.GetTemplateChild("GridPresenter") as Grid;
            Render();
            RefreshView();
        }

        /// <summary>
        /// The four add actions are always offered. Edit is added only when the cell has items, and
        /// move entries only when both the designer and the model exist and the cell is not on that
        /// edge. A cell in the first row and first column that is on neither the last row nor the
        /// last column offers only Move Cell Down and Move Cell Right.
        /// </summary>
        private void OnAddNewItemClick(object sender, RoutedEventArgs e)
        {
            var items = new List<ContextMenuItem>();

            items.Add(new ContextMenuItem("Add Text", AddTextCellTemplate));
            items.Add(new ContextMenuItem("Add Data", AddFieldCellTemplate));
            items.Add(new ContextMenuItem("Add Image", AddImageCellTemplate));
            items.Add(ContextMenuItem.SeparatorItem);
            items.Add(new ContextMenuItem("Add Spacer", AddSpacerCellTemplate));

            if (CellHasItems)
            {
                items.Add(ContextMenuItem.SeparatorItem);
                // Calls the edit handler, which ignores its sender and event arguments and uses
                // only this view.
                items.Add(new ContextMenuItem("Edit", 
                    menuItem => OnEditPropertiesItemClick(this, e))); 
            }

            if (designer != null)
            {
                if (Model != null)
                {
                    // The lambdas read Model when an entry is chosen, not when the menu is built.
                    // The move methods use the designer unchecked because these entries exist only
                    // inside the non-null designer branch.
                    var controlItems = new List<ContextMenuItem>();

                    if (!Model.IsFirstRow)
                    {
                        controlItems.Add(new ContextMenuItem("Move Cell Up", 
                            item => MoveCellUp(Model)));
                    }
                    if (!Model.IsLastRow)
                    {
                        controlItems.Add(new ContextMenuItem("Move Cell Down",
                            item => MoveCellDown(Model)));
                    }
                    if (!Model.IsFirstColumn)
                    {
                        controlItems.Add(new ContextMenuItem("Move Cell Left",
                            item => MoveCellLeft(Model)));
                    }
                    if (!Model.IsLastColumn)
                    {
                        controlItems.Add(new ContextMenuItem("Move Cell Right",
                            item => MoveCellRight(Model)));
                    }

                    // The separator is added only if at least one move applies. A cell that is
                    // both first and last in its row and column gets no trailing separator.
                    if (controlItems.Count > 0)
                    {
                        items.Add(ContextMenuItem.SeparatorItem);
                        items.AddRange(controlItems);
                    }
                }
            }

            var menu = new ContextMenuView(items)
            {
                Highlighted = true,
                AutoHideMenu = true,
                AutoCloseMenu = true,
            };

            menu.ShowAtBottom(sender as FrameworkElement);
        }

        private void OnEditPropertiesItemClick(object sender, RoutedEventArgs e)
        {   
            // The editor is anchored to GridPresenter when the template has one, and to the view
            // itself otherwise.
            if (designer != null)
                designer.ShowCellEditor(this.gridPresenter ?? (FrameworkElement)this, this);
        }

        /// <summary>
        /// Insert Row passes the current Row to the designer. Edit Row opens the slot editor in row
        /// mode, anchored to the clicked element.
        /// </summary>
        private void OnRowPropertiesClick(object sender, RoutedEventArgs e)
        {
            var items = new List<ContextMenuItem>();
            items.Add(new ContextMenuItem("Insert Row",
                    item => InsertRow(Row)));

            items.Add(ContextMenuItem.SeparatorItem);
            items.Add(new ContextMenuItem("Edit Row",
                item => EditProperties(sender as FrameworkElement, true)));
            
            var menu = new ContextMenuView(items)
            {
                Highlighted = true,
                AutoHideMenu = true,
                AutoCloseMenu = true,
            };

            menu.ShowAtBottom(sender as FrameworkElement);
        }

        private void OnColumnPropertiesClick(object sender, RoutedEventArgs e)
        {
            var items = new List<ContextMenuItem>()
            {
                new ContextMenuItem("Insert Column",
                        item => InsertColumn(Column)),
                ContextMenuItem.SeparatorItem,
                new ContextMenuItem("Edit Column",
                    item => EditProperties(sender as FrameworkElement, false)),
            };

            var menu = new ContextMenuView(items)
            {
                Highlighted = true,
                AutoHideMenu = true,
                AutoCloseMenu = true,
            };

            // The menu is placed 35 units right of the sender's left edge at half its height, with
            // a left connector pointing back at it. For example, a 20-high sender gives the point
            // (35, 10).
            var stickTo = sender as FrameworkElement;
            var point = new GlobalPoint(stickTo, new Point(35.0, stickTo.ActualHeight / 2.0));

            menu.HorizontalAlignment = HorizontalAlignment.Left;
            menu.VerticalAlignment = VerticalAlignment.Center;
            menu.HasLeftConnector = true;
            menu.StickTo = point;

            menu.Show();
        }

        private void EditProperties(FrameworkElement stickTo, bool isRow)
        {
            if (designer != null) designer.ShowSlotEditor(stickTo, this, isRow);
        }

        private void InsertRow(int currentRowIndex)
        {
            if (designer != null) designer.InsertRow(currentRowIndex);
        }

        private void InsertColumn(int currentColumnIndex)
        {
            if (designer != null) designer.InserColumn(currentColumnIndex);
        }

        /// <summary>
        /// The old model is unhooked first, so a replaced model no longer triggers refreshes here.
        /// Items is null-checked on both sides, while PropertyChanged is wired whenever the model
        /// exists.
        /// </summary>
        private void OnModelChanged(CellTemplateModel oldModel, CellTemplateModel newModel)
        {
            if (oldModel != null)
            {
                if (oldModel.Items != null) oldModel.Items.CollectionChanged -= OnModelCollectionChanged;
                oldModel.PropertyChanged -= OnModelPropertyChanged;
            }
            if (newModel != null)
            {
                if (newModel.Items != null) newModel.Items.CollectionChanged += OnModelCollectionChanged;
                newModel.PropertyChanged += OnModelPropertyChanged;
            }
        }

        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RefreshView();
        }

        private void OnModelCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RefreshView();
        }

        /// <summary>
        /// Rebuilds the panel from scratch instead of patching it. Items that are not
        /// CellDataTemplateModel are skipped.
        /// </summary>
        private void Render()
        {
            if (presenter == null) return;
            //clear presenter
            if (presenter.Children.Count > 0)
            {
                // Each old child view has its Model cleared before the panel is emptied, so it is
                // detached from its item first.
                foreach (var templateView in presenter.Children.OfType<CellDataTemplateView>())
                {
                    templateView.Model = null;
                }
            }
            presenter.Children.Clear();
            if (Model != null)
            {
                //add all template items in right order
                foreach (var templateModel in Model.Items.OfType<CellDataTemplateModel>().OrderBy(item => item.Index))
                {
                    var view = new CellDataTemplateView()
                    {
                        Model = templateModel,
                    };
                    presenter.Children.Add(view);
                }
            }
        }

        /// <summary>
        /// After the designer adds the item at this cell's Row and Column, RefreshView announces
        /// AddLinkText and the other computed properties again, so bindings see the new item count.
        /// </summary>
        private void AddTextCellTemplate(ContextMenuItem item)
        {
            if (designer != null)
            {
                designer.AddTextCellTemplate(Row, Column);
                RefreshView();
            }
        }

        private void AddFieldCellTemplate(ContextMenuItem item)
        {
            if (designer != null)
            {
                designer.AddFieldCellTemplate(Row, Column);
                RefreshView();
            }
        }

        private void AddImageCellTemplate(ContextMenuItem item)
        {
            if (designer != null)
            {
                designer.AddImageCellTemplate(Row, Column);
                RefreshView();
            }
        }

        private void AddSpacerCellTemplate(ContextMenuItem item)
        {
            if (designer != null)
            {
                designer.AddSpacerCellTemplate(Row, Column);
                RefreshView();
            }
        }

        /// <summary>
        /// Asks the designer's model to move the template from (Row, Column) to (Row - 1, Column),
        /// so (3, 2) goes to (2, 2). The other three moves differ only in which index changes by
        /// one.
        /// </summary>
        private void MoveCellUp(CellTemplateModel model)
        {
            designer.Model.MoveCellTemplate(model.Row, model.Column, model.Row - 1, model.Column);
        }

        private void MoveCellDown(CellTemplateModel model)
        {
            designer.Model.MoveCellTemplate(model.Row, model.Column, model.Row + 1, model.Column);
        }

        private void MoveCellLeft(CellTemplateModel model)
        {
            designer.Model.MoveCellTemplate(model.Row, model.Column, model.Row, model.Column - 1);
        }

        private void MoveCellRight(CellTemplateModel model)
        {
            designer.Model.MoveCellTemplate(model.Row, model.Column, model.Row, model.Column + 1);
        }

        /// <summary>
        /// Does nothing before the template has supplied the add button or when no viewer is given.
        /// </summary>
        public void ScrollIntoView(ScrollViewer scrollViewer)
        {
            if (addNewItemButton == null) return;
            if (scrollViewer == null) return;

            scrollViewer.ScrollIntoView(addNewItemButton);
        }

        /// <summary>
        /// Raises change notifications for the computed properties the template may bind to. It is
        /// called after the template is applied, on model property and item changes, and after each
        /// add action.
        /// </summary>
        internal void RefreshView()
        {
            OnPropertyChanged("HasControls");
            OnPropertyChanged("ShowRowEditControl");
            OnPropertyChanged("ShowColumnEditControl");
            OnPropertyChanged("IsFirstControlRow");
            OnPropertyChanged("IsFirstControlColumn");
            OnPropertyChanged("IsRowConfigured");
            OnPropertyChanged("IsColumnConfigured");
            OnPropertyChanged("IsAvailable");
            OnPropertyChanged("AddLinkText");
        }

        private PropertyChangedEventHandler propertyChanged;
        /// <summary>
        /// Uses the same lock-free subscription as above: each add or remove retries until
        /// CompareExchange installs the new delegate over an unchanged snapshot.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                var handler = propertyChanged;
                PropertyChangedEventHandler current;
                do
                {
                    current = handler;
                    var replacement = (PropertyChangedEventHandler)Delegate.Combine(current, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref propertyChanged, replacement, current);
                } while (handler != current);
            }
            remove
            {
                var handler = propertyChanged;
                PropertyChangedEventHandler current;
                do
                {
                    current = handler;
                    var replacement = (PropertyChangedEventHandler)Delegate.Remove(current, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref propertyChanged, replacement, current);
                } while (handler != current);
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (propertyChanged != null)
                propertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
