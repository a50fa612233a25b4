/*
 * Shows the items of one report table cell and routes add, edit and delete requests to a
 * TableTemplateController using the cell's Row and Column. Assigning ItemsSource replaces the
 * cell's list and redraws one DesignerCellElement per template into Presenter, each pointing back
 * to this cell. The add button opens a menu for text, data and image items. Editing opens a
 * CellEditor with the DesignReportContext obtained through GetProvidedStuff. Each add, edit and
 * delete request does nothing while Controller is null.
 */
using NorbeTix.UI.Controls;
using NorbeTix.UI.Providers;
using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;
using DecisionsFramework.Design.Report.Service.Comunication;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Welnotec.Designers.Reports.Templates
{
    public partial class DesignerCell : UserControl
    {
        /// <summary>
        /// The cell's own copy of the templates; ItemsSource copies into it, so later changes to
        /// the assigned sequence are not seen here.
        /// </summary>
        private List<CellDataTemplate> itemsSource;
        private int row;
        private int column;
        private TableTemplateController controller;

        public DesignerCell()
        {
            this.itemsSource = new List<CellDataTemplate>();

            InitializeComponent();
        }

        /// <summary>
        /// The value must not be null, since it is passed to AddRange after the list is cleared.
        /// Every set rebuilds all elements, replacing the existing element instances.
        /// </summary>
        public IEnumerable<CellDataTemplate> ItemsSource
        {
            get { return this.itemsSource; }
            set
            {
                this.itemsSource.Clear();
                this.itemsSource.AddRange(value);

                this.DrawCellItems();
            }
        }

        public int Row
        {
            get => this.row; 
            set => this.row = value;
        }

        public int Column
        {
            get => this.column; 
            set => this.column = value;
        }

        internal TableTemplateController Controller 
        {
            get => this.controller; 
            set => this.controller = value;
        }

        /// <summary>
        /// Finds the drawn element whose CellDataTemplate equals the given one by ==, or null if
        /// none was drawn for it.
        /// </summary>
        internal DesignerCellElement GetElementByDataTemplate(CellDataTemplate dataTemplate)
        {
            return this.Presenter.Children.OfType<DesignerCellElement>().FirstOrDefault(element => element.CellDataTemplate == dataTemplate);
        }

        private void DrawCellItems()
        {
            this.Presenter.Children.Clear();

            foreach (var item in this.itemsSource)
            {
                this.Presenter.Children.Add(new DesignerCellElement() 
                {
                    Owner = this, 
                    CellDataTemplate = item
                });
            }
        }

        /// <summary>
        /// Each menu entry ignores the item passed to it and adds a template at this cell's Row and
        /// Column.
        /// </summary>
        private void OnAddNewItemClick(object sender, RoutedEventArgs e)
        {
            var contextMenuItems = new List<ContextMenuItem>();
            contextMenuItems.Add(new ContextMenuItem("Add Text", item => this.AddTextCellTemplate(item)));
            contextMenuItems.Add(new ContextMenuItem("Add Data", item => this.AddFieldCellTemplate(item)));
            contextMenuItems.Add(new ContextMenuItem("Add Image", item => this.AddImageCellTemplate(item)));

            var contextMenu = new ContextMenuView(contextMenuItems) 
            {
                Highlighted = true,
                AutoHideMenu = true,
                AutoCloseMenu = true
            };
    		
            contextMenu.ShowAtBottom(this.AddNewItemButton);
        }

        private void AddTextCellTemplate(ContextMenuItem item)
        {
            if (this.Controller != null)
            {
                this.Controller.AddTextCellTemplate(this.Row, this.Column);
            }
        }

        private void AddFieldCellTemplate(ContextMenuItem item)
        {
            if (this.Controller != null)
            {
                this.Controller.AddFieldCellTemplate(this.Row, this.Column);
            }
        }

        private void AddImageCellTemplate(ContextMenuItem item)
        {
            if (this.Controller != null)
            {
                this.Controller.AddImageCellTemplate(this.Row, this.Column);
            }
        }

        /// <summary>
        /// While Controller is null, no editor opens and closeEditorHandler is never called. The
        /// controller is only checked here, not used.
        /// </summary>
        internal void EditCellElement(DesignerCellElement element, System.Action<bool> closeEditorHandler)
        {
            if (this.Controller != null)
            {
                CellEditor.EditCellElement(element, this.GetProvidedStuff<DesignReportContext>(), closeEditorHandler);
            }
        }

        /// <summary>
        /// The controller removes the template identified by this cell's row and column and the
        /// element's template.
        /// </summary>
        internal void DeleteCellElement(DesignerCellElement element)
        {
			if (this.Controller != null)
			{
				this.Controller.RemoveCellDataTemplate(this.Row, this.Column, element.CellDataTemplate);
			}
		}
	}
}
