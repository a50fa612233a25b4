/*
 * Provides an editing surface over a table template: it holds a TableTemplateModel, hands it to
 * the embedded tableTemplateView, and turns view requests into model calls. Row, column and
 * cell-item changes, such as inserting, adding, moving and deleting, all go to the shared model
 * field. Context-menu choices, the child editors and the control handlers report changes by
 * raising Edited. Editors raise it only when they close with commit, while the handlers raise it
 * every time. DataLoader and ImagesDataLoader are passed on to each child editor, so they should
 * be set before any editor opens.
 */
namespace Welnotec.Designers.Reports.Templates
{
    using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;
    using NorbeTix.UI.Controls;
    using NorbeTix.UI.Providers;
    using Welnotec.Designers.Reports.Templates.Views;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Windows;
    using System.Windows.Controls;
    using NorbeTix.UI.Controls.RichText;

    public partial class TableTemplateDesigner : ContentControl, INotifyPropertyChanged, IProvider<TableTemplateDesigner>
    {
        /// <summary>
        /// Shared by every operation below; most of them assume it is set, which happens once
        /// TableTemplate or Model is assigned.
        /// </summary>
        private TableTemplateModel model;
        private EventHandler edited;
        private PropertyChangedEventHandler propertyChanged;

        public TableTemplateDesigner()
        {
            InitializeComponent();
        }

        #region Template

        public TableTemplate TableTemplate
        {
            get
            {
                // Returns the model's own copy, so any edits made through the model show up in
                // what this getter returns; it is null before any assignment.
                return model != null ? model.Template : null;
            }
            set
            {
                // Assigning a template always builds a fresh model and raises PropertyChanged for
                // Model once the copy is in place, so bindings to Model follow the swap.
                this.model = new TableTemplateModel();
                this.model.Template = CloneTableTemplate(value);
                OnPropertyChanged("Model");
                this.tableTemplateView.Model = this.model;
            }
        }

        #endregion

        #region Model

        /// <summary>
        /// Unlike TableTemplate, this setter does not copy: the designer and the caller share the
        /// same model instance.
        /// </summary>
        public TableTemplateModel Model
        {
            get { return model; }
            set
            {
                model = value;
                this.tableTemplateView.Model = value;
                OnPropertyChanged("Model");
            }
        }

        #endregion

        #region DataLoader

        private IMergeDataLoader dataLoader;
        public IMergeDataLoader DataLoader
        {
            get { return dataLoader; }
            set { dataLoader = value; }
        }

        #endregion

        #region ImagesDataLoader

        private IMergeDataLoader imagesDataLoader;
        public IMergeDataLoader ImagesDataLoader
        {
            get { return imagesDataLoader; }
            set { imagesDataLoader = value; }
        }

        #endregion

        #region Edited Event

        public event EventHandler Edited
        {
            add { edited += value; }
            remove { edited -= value; }
        }

        #endregion

        /// <summary>
        /// Builds a deep copy by writing the template to memory with DataContractSerializer and
        /// reading it back, so edits in the designer never touch the caller's object; null input
        /// gives null.
        /// </summary>
        private TableTemplate CloneTableTemplate(TableTemplate tableTemplate)
        {
            TableTemplate result = null;
            if (tableTemplate != null)
            {

                DataContractSerializer serializer = new DataContractSerializer(typeof(TableTemplate));
                using (MemoryStream stream = new MemoryStream())
                {
                    serializer.WriteObject(stream, tableTemplate);
                    // Rewinds the stream to the start; without this, ReadObject would begin at the
                    // end of the written data.
                    stream.Seek(0, SeekOrigin.Begin);
                    result = serializer.ReadObject(stream) as TableTemplate;
                }
            }
            return result;
        }

        #region Methods

        #region CellDataTemplate

        /// <summary>
        /// Builds the per-item context menu and opens it below the view. Edit and Delete are always
        /// offered; positional moves follow after a separator only when GetOptions returns at least
        /// one of them.
        /// </summary>
        internal void ShowOptions(CellDataTemplateView view)
        {
            if (view.Model == null)
                return;
            List<ContextMenuItem> options = new List<ContextMenuItem>();
            options.Add(new ContextMenuItem("Edit", item => ShowEditor(view)));
            options.Add(new ContextMenuItem("Delete", item => RemoveModel(view.Model)));
            List<ContextMenuItem> configOptions = GetOptions(view.Model);
            if (configOptions.Count > 0)
            {
                options.Add(ContextMenuItem.SeparatorItem);
                options.AddRange(configOptions);
            }
            ContextMenuView contextMenu = new ContextMenuView(options);
            contextMenu.Highlighted = true;
            contextMenu.AutoHideMenu = true;
            contextMenu.AutoCloseMenu = true;
            contextMenu.ShowAtBottom(view);
        }

        /// <summary>
        /// Offers only the moves that are possible from the item's position. For example, the only
        /// item in a top-left cell that has an owner gets no in-cell moves, then a separator, then
        /// "Move To Lower Cell" and "Move To Right Cell", assuming that cell is neither the last
        /// row nor the last column.
        /// </summary>
        private List<ContextMenuItem> GetOptions(CellDataTemplateModel model)
        {
            List<ContextMenuItem> options = new List<ContextMenuItem>();
            if (model != null)
            {
                if (!model.IsFirst)
                {
                    options.Add(new ContextMenuItem("Move Left", item => MoveLeft(model)));
                }
                if (!model.IsLast)
                {
                    options.Add(new ContextMenuItem("Move Right", item => MoveRight(model)));
                }

                if (model.Owner != null)
                {
                    // The separator keeps in-cell reordering apart from moves between cells, and
                    // it is added only if some in-cell move came before it.
                    if (options.Count > 0)
                        options.Add(ContextMenuItem.SeparatorItem);
                    if (!model.Owner.IsFirstRow)
                    {
                        options.Add(new ContextMenuItem("Move To Upper Cell", item => MoveToPreviousRow(model)));
                    }

                    if (!model.Owner.IsLastRow)
                    {
                        options.Add(new ContextMenuItem("Move To Lower Cell", item => MoveToNextRow(model)));
                    }

                    if (!model.Owner.IsFirstColumn)
                    {
                        options.Add(new ContextMenuItem("Move To Left Cell", item => MovePreviousColumn(model)));
                    }

                    if (!model.Owner.IsLastColumn)
                    {
                        options.Add(new ContextMenuItem("Move To Right Cell", item => MoveToNextColumn(model)));
                    }
                }
            }
            return options;
        }


        /// <summary>
        /// Does nothing if no model is loaded.
        /// </summary>
        internal void SelectCell(CellTemplateBaseModel cellModel)
        {
            if (this.model != null)
                this.model.SelectedItem = cellModel;
        }

        internal void ShowEditor(CellDataTemplateView view)
        {
            if (view.Model != null)
            {
                // Clears IsNew before the editor opens, so the item is treated as existing from
                // then on.
                view.Model.IsNew = false;
                DataTemplateEditor.EditCellElement(view, this.DataLoader, this.ImagesDataLoader, OnEditorClosed);
            }
        }

        #endregion

        #region CellTemplate

        internal void ShowCellEditor(FrameworkElement stickTo, CellTemplateView view)
        {
            if (view.Model != null)
            {
                view.Model.IsNew = false;
                // On close, cell views are refreshed whether or not the edit was committed; Edited
                // is then raised only on commit.
                BehaviorEditor.EditCellBehavior(stickTo, view.Model, this.DataLoader, this.ImagesDataLoader, args =>
                {
                    this.tableTemplateView.RefreshCellTemplateViews();
                    OnEditorClosed(args);
                });
            }
        }

        #endregion


        /// <summary>
        /// isRow chooses the slot: the row slot of view.Row, or the column slot of view.Column.
        /// </summary>
        internal void ShowSlotEditor(FrameworkElement stickTo, CellTemplateView view, Boolean isRow)
        {
            TableSlotInfoModel model=isRow
                    ? this.Model.GetRowSlotInfoModel(view.Row)
                            :this.Model.GetColumnSlotInfoModel(view.Column);
            BehaviorEditor.EditSlotBehaviorModel(stickTo, model, this.DataLoader, this.ImagesDataLoader, args=>{OnEditorClosed(args);});
        }

        /// <summary>
        /// True when at least one cell in the given row has an item. Rows with only empty cells, or
        /// with no cells, give false.
        /// </summary>
        public Boolean CanEditRow(int row)
        {
            foreach (var cell in this.Model.Cells.Where(cell => cell.Row == row))
            {
                if (cell.Items.Count > 0)
                    return true;
            }
            return false;
        }


        public Boolean IsRowConfigured(int row)
        {
            return this.Model.IsConfigured(row, true);
            
        }

        public Boolean CanEditColumn(int column)
        {
            foreach (var cell in this.Model.Cells.Where(cell => cell.Column == column))
            {
                if (cell.Items.Count > 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Runs the same query as IsRowConfigured, with the flag set to false.
        /// </summary>
        public Boolean IsColumnConfigured(int row)
        {
            return this.Model.IsConfigured(row, false);
        }


        /// <summary>
        /// A close without commit, such as a cancel, raises nothing.
        /// </summary>
        private void OnEditorClosed(bool commit)
        {
            if (commit)
            {
                if (edited != null)
                    edited(this, EventArgs.Empty);
            }
        }

        private void RemoveModel(CellDataTemplateModel model)
        {
            this.model.RemoveCellDataTemplateModel(model);
        }

        /// <summary>
        /// Shifts the item one slot within its cell. GetOptions offers this only when the item is
        /// not first, and MoveRight only when it is not last.
        /// </summary>
        private void MoveLeft(CellDataTemplateModel model)
        {
            this.model.ChangeCellDataTemplateModelIndex(model, model.Index - 1);
        }

        private void MoveRight(CellDataTemplateModel model)
        {
            this.model.ChangeCellDataTemplateModelIndex(model, model.Index + 1);
        }

        /// <summary>
        /// Moves one data template from the owner cell's coordinates to the cell one row above,
        /// keeping the column. The three methods below differ only in which coordinate changes by
        /// one.
        /// </summary>
        private void MoveToPreviousRow(CellDataTemplateModel model)
        {
            this.model.MoveCellDataTemplate(model.Owner.Row, model.Owner.Column, model.Owner.Row - 1, model.Owner.Column, model.DataTemplate);
        }

        private void MoveToNextRow(CellDataTemplateModel model)
        {
            this.model.MoveCellDataTemplate(model.Owner.Row, model.Owner.Column, model.Owner.Row + 1, model.Owner.Column, model.DataTemplate);
        }

        private void MovePreviousColumn(CellDataTemplateModel model)
        {
            this.model.MoveCellDataTemplate(model.Owner.Row, model.Owner.Column, model.Owner.Row, model.Owner.Column - 1, model.DataTemplate);
        }

        private void MoveToNextColumn(CellDataTemplateModel model)
        {
            this.model.MoveCellDataTemplate(model.Owner.Row, model.Owner.Column, model.Owner.Row, model.Owner.Column + 1, model.DataTemplate);
        }

        /// <summary>
        /// Moves the whole cell template, not a single data template, by one position. The three
        /// methods below follow the same pattern.
        /// </summary>
        private void MoveCellUp(CellTemplateModel model)
        {
            this.model.MoveCellTemplate(model.Row, model.Column, model.Row - 1, model.Column);
        }

        private void MoveCellDown(CellTemplateModel model)
        {
            this.model.MoveCellTemplate(model.Row, model.Column, model.Row + 1, model.Column);
        }

        private void MoveCellLeft(CellTemplateModel model)
        {
            this.model.MoveCellTemplate(model.Row, model.Column, model.Row, model.Column - 1);
        }

        private void MoveCellRight(CellTemplateModel model)
        {
            this.model.MoveCellTemplate(model.Row, model.Column, model.Row, model.Column + 1);
        }

        #endregion

        /// <summary>
        /// Inserts through the model at the given index and, unlike the Add methods, does not check
        /// the model for null.
        /// </summary>
        internal void InserColumn(int index)
        {
            model.InsertColumnAt(index);
        }

        internal void InsertRow(int index)
        {
            model.InsertRowAt(index);
        }

        /// <summary>
        /// This method and the three below do nothing when no model is loaded.
        /// </summary>
        internal void AddTextCellTemplate(int row, int column)
        {
            if (model != null)
                model.AddTextCellTemplate(row, column);
        }

        internal void AddFieldCellTemplate(int row, int column)
        {
            if (model != null)
                model.AddFieldCellTemplate(row, column);
        }

        internal void AddImageCellTemplate(int row, int column)
        {
            if (model != null)
                model.AddImageCellTemplate(row, column);
        }

        internal void AddSpacerCellTemplate(int row, int column)
        {
            if (model != null)
                model.AddSpacerCellTemplate(row, column);
        }

        #region PropertyChanged Event

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { propertyChanged += value; }
            remove { propertyChanged -= value; }
        }

        /// <summary>
        /// The event uses explicit accessors over a private delegate, so it is raised through this
        /// method.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (propertyChanged != null)
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region IProvider Members

        /// <summary>
        /// Hands out the designer instance itself to anything that asks this provider.
        /// </summary>
        TableTemplateDesigner IProvider<TableTemplateDesigner>.GetProvidedStuff()
        {
            return this;
        }

        #endregion

        /// <summary>
        /// This handler and the three below raise Edited on every call, without the commit check
        /// used when an editor closes.
        /// </summary>
        private void OnCheckBoxClicked(object sender, RoutedEventArgs e)
        {
            if (edited != null)
                edited(this, EventArgs.Empty);
        }

        private void OnSelectedColorChanged(object sender, EventArgs e)
        {
            if (edited != null)
                edited(this, EventArgs.Empty);
        }

        private void OnToolbarPropertiesChanged(object sender, EventArgs e)
        {
            if (edited != null)
                edited(this, EventArgs.Empty);
        }

        private void OnTextPropertiesChanged(object sender, TextChangedEventArgs e)
        {
            if (edited != null)
                edited(this, EventArgs.Empty);
        }
    }
}
