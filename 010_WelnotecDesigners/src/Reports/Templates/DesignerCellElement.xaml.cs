/*
 * Shows one report matrix cell as a clickable button whose text comes from its cell template, and
 * hands editing and deletion to the owning DesignerCell. Setting CellDataTemplate calls Refresh,
 * which rebuilds the label and raises change notifications for bindings. The editor opens on
 * Enter, on a double click, from the context menu's Edit item, or once on first load when
 * ShowEditorOnLoad is set. The highlight flag is shared by the context menu and the editor:
 * isEditing keeps the cell highlighted after the menu hides, until the owner reports the editor
 * closed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NorbeTix.UI.Utilities;
using NorbeTix.UI.Controls;
using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;
using System.Diagnostics;

namespace Welnotec.Designers.Reports.Templates
{
    [TemplatePart(Name = "Root", Type = typeof(FrameworkElement))]
    public partial class DesignerCellElement : Button, INotifyPropertyChanged
    {
        private bool isText;
        private bool isHightlighted;
        /// <summary>
        /// True from ShowEditor until OnEditorClosed, so hiding the menu does not clear the
        /// highlight while the editor is open.
        /// </summary>
        private bool isEditing;
        /// <summary>
        /// Records that the cell had focus when the editor opened, so OnEditorClosed can give focus
        /// back once.
        /// </summary>
        private bool autoFocus;
        private string label;

        private ContextMenuView contextMenu;
        private CellDataTemplate cellDataTemplate;

        public DesignerCellElement()
        {
            InitializeComponent();
            Loaded += OnLoad;
        }

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            // Unsubscribing first means the deferred editor opens at most once, even if the
            // element is loaded again.
            Loaded -= OnLoad;

            if (ShowEditorOnLoad)
            {
                ShowEditorOnLoad = false;
                ShowEditor();
            }
        }

        #region Public properties

        public DesignerCell Owner { get; set; }

        public CellDataTemplate CellDataTemplate
        {
            get
            {
                return cellDataTemplate;
            }
            set
            {
                cellDataTemplate = value;
                Refresh();
            }
        }

        /// <summary>
        /// A template of none of the three handled kinds, including null, leaves the previous label
        /// in place, but the Label notification is still raised.
        /// </summary>
        public void Refresh()
        {
            // Label
            if (cellDataTemplate is CellTextTemplate)
            {
                // A null Text shows a placeholder so the cell stays visible and clickable in the
                // designer.
                label = ((CellTextTemplate)cellDataTemplate).Text ?? "<Empty Text Cell>";
                IsText = true;
            }
            else if (cellDataTemplate is CellFieldTemplate)
                label = ((CellFieldTemplate)cellDataTemplate).FieldTitle ?? "<Unset Cell>";
            else if (cellDataTemplate is CellImageTemplate)
                label = "Picture";

            OnPropertyChanged("Label");
        }

        public String Label
        {
            get
            {
                // Null maps to an empty string, so bindings never receive null before the first
                // Refresh.
                return label ?? string.Empty;
            }
        }

        public Boolean IsHightlighted
        {
            get
            {
                // Reads true while this cell's context menu is shown, even if the stored flag is
                // false; the setter raises a notification only when the stored flag changes.
                return isHightlighted || (contextMenu != null && contextMenu.IsShown);
            }
            set
            {
                if (isHightlighted != value)
                {
                    isHightlighted = value;
                    OnPropertyChanged("IsHightlighted");
                }
            }
        }

        public Boolean IsText
        {
            get
            {
                return isText;
            }
            set
            {
                if (isText != value)
                {
                    isText = value;
                    OnPropertyChanged("IsText");
                }
            }
        }

        public Boolean ShowEditorOnLoad { get; set; }

        #endregion

        #region Keyboard

        protected override void OnKeyUp(KeyEventArgs e)
        {
            if (e.Key == Key.Left)
            {
                if (Keyboard.Modifiers == ModifierKeys.Control)
                    Debug.WriteLine("Move on the left column");
                else
                    Debug.WriteLine("Move left");
            }
            else if (e.Key == Key.Right)
            {
                if (Keyboard.Modifiers == ModifierKeys.Control)
                    Debug.WriteLine("Move on the right column");
                else
                    Debug.WriteLine("Move right");
            }
            else if (e.Key == Key.Up)
            {
                Debug.WriteLine("Move one row up");
            }
            else if (e.Key == Key.Down)
            {
                Debug.WriteLine("Move row down");
            }
            else if (e.Key == Key.Delete)
            {
                Debug.WriteLine("Delete");
            }
            else if (e.Key == Key.Enter)
            {
                // Enter is the only key here that acts; the other keys only write to debug output.
                ShowEditor();
                Debug.WriteLine("Edit");
            }

            base.OnKeyUp(e);
        }

        #endregion
        #region Mouse

        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonUp(e);
            ShowOptions();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            Boolean doubleClick = DoubleClickUtility.IsDoubleClick(this, e);

            // Only a double click, as reported by DoubleClickUtility, opens the editor; a single
            // click keeps the normal Button behaviour.
            if (doubleClick)
                ShowEditor();
        }
        #endregion

        private void ShowOptions()
        {
            IsHightlighted = true;

            var options = new List<ContextMenuItem>();
            options.Add(new ContextMenuItem("Edit", EditCellTemplate));
            options.Add(new ContextMenuItem("Delete", DeleteCellTemplate));

            // Detaches the previous menu's handler so a stale menu hiding later cannot clear the
            // highlight for the new one.
            if (contextMenu != null)
                contextMenu.MenuHidden -= OnContextMenuHidden;

            contextMenu = new ContextMenuView(options);
            contextMenu.Highlighted = true;
            contextMenu.AutoHideMenu = true;
            contextMenu.AutoCloseMenu = true;
            contextMenu.ShowAtBottom(this);

            contextMenu.MenuHidden += OnContextMenuHidden;
        }

        private void OnContextMenuHidden(ContextMenuView menu, ContextMenuHiddenEventArgs args)
        {
            // If Edit was picked, ShowEditor has already set isEditing, so the highlight stays
            // until the editor closes.
            if (!isEditing)
                IsHightlighted = false;
        }

        private void EditCellTemplate(ContextMenuItem item)
        {
            ShowEditor();
        }

        private void DeleteCellTemplate(ContextMenuItem item)
        {
            Remove();
        }

        private void Remove()
        {
            if (Owner != null)
            {
                Owner.DeleteCellElement(this);
            }
        }

        /// <summary>
        /// Does nothing without an Owner, since the owner hosts the editor and calls OnEditorClosed
        /// when it is done.
        /// </summary>
        private void ShowEditor()
        {
            if (Owner != null)
            {
                if (this.Equals(FocusManager.GetFocusedElement()))
                    autoFocus = true;

                // Assigns true to IsHightlighted first, and the same value to isEditing.
                isEditing = IsHightlighted = true;
                Owner.EditCellElement(this, OnEditorClosed);
            }
        }

        private void OnEditorClosed(Boolean commit)
        {
            // Runs whether or not the edit was committed, so the label matches whatever template
            // the cell now holds.
            Refresh();
            if (autoFocus)
            {
                Focus();
                autoFocus = false;
            }

            // Cleared last, after any focus change, so the cell stays highlighted until the editor
            // has fully closed.
            isEditing = IsHightlighted = false;
        }

        #region INotifyPropertyChanged members

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
