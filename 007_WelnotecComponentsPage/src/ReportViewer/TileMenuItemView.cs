/*
 * Renders one tile menu entry as a templated control and keeps its hover and selection in plain
 * fields rather than dependency properties, pushing each change into visual states. The template's
 * Selector rectangle supplies mouse input. Hover toggles IsMouseOver, and a left-button release
 * either raises MenuItemClick for an unselected tile or asks the owning TileMenuView to show
 * options for a selected one. Deselecting asks the owner to hide options. ViewType picks one of
 * three theme styles, and the file also holds event argument types that carry a view or a model
 * item.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using NorbeTix.UI.Themes;

namespace Welnotec.Components.Page.ReportViewer
{
    public class TileMenuItemView : Control, INotifyPropertyChanged
    {
        #region Private fields
        private TileMenuItem model;
	    private bool isSelected;
	    private bool isMouseOver;
	    private TileMenuItemViewType viewType;

        private Rectangle selector;
        /// <summary>
        /// Stays null when the parameterless constructor is used, and option show and hide requests
        /// are then dropped.
        /// </summary>
        private TileMenuView owner;
        #endregion

        #region Constructors
        public TileMenuItemView()
        {
            // Runs UpdateStyle, so every instance starts with the regular tile style; the owner
            // constructor chains here first.
            ViewType = TileMenuItemViewType.Normal;
        }

        public TileMenuItemView(TileMenuView owner) : this()
        {
            this.owner = owner;
        }
        #endregion

        public event EventHandler<TileMenuItemViewEventArgs> MenuItemClick;

        #region Public properties
        public TileMenuItemViewType ViewType
        {
            get { return viewType; }
            set
            {
                viewType = value;

                UpdateStyle();
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                // Reassigning the same value is ignored, so HideOptions runs only on a real change
                // from selected to unselected.
                if (isSelected != value)
                {
                    isSelected = value;

                    if (!isSelected)
                        HideOptions();

                    UpdateVisualState();
                }
            }
        }

        public bool IsMouseOver
        {
            get { return isMouseOver; }
            set
            {
                isMouseOver = value;

                // Unlike IsSelected, this setter updates the states on every assignment, even when
                // the value is unchanged.
                UpdateVisualState();
            }
        }

        public TileMenuItem Model
        {
            get { return model; }
            set
            {
                // Raises PropertyChanged so bindings to Model refresh; none of the other
                // properties raise it.
                model = value;
                OnPropertyChanged("Model");
            }
        }
        #endregion

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Detaching from the previous Selector means a re-applied template neither leaves
            // handlers on the old rectangle nor subscribes them twice.
            if (selector != null)
            {
                selector.MouseLeftButtonUp -= OnSelectorMouseLeftButtonUp;
                selector.MouseEnter -= OnSelectorMouseEnter;
                selector.MouseLeave -= OnSelectorMouseLeave;
            }

            selector = GetTemplateChild("Selector") as Rectangle;

            if (selector != null)
            {
                selector.MouseLeftButtonUp += OnSelectorMouseLeftButtonUp;
                selector.MouseEnter += OnSelectorMouseEnter;
                selector.MouseLeave += OnSelectorMouseLeave;
            }
            UpdateVisualState();
        }

        #region Selector event handler
        private void OnSelectorMouseLeave(object sender, MouseEventArgs e)
        {
            IsMouseOver = false;
        }

        private void OnSelectorMouseEnter(object sender, MouseEventArgs e)
        {
            IsMouseOver = true;
        }

        private void OnSelectorMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A release on an already selected tile opens its options. On an unselected tile it
            // only reports the view through MenuItemClick, and nothing in this class sets
            // IsSelected in response.
            if (IsSelected)
            {
                ShowOptions();
            }
            else
            {
                if (MenuItemClick != null)
                    MenuItemClick(this, new TileMenuItemViewEventArgs(this));
            }
        }
        #endregion

		/// <summary>
		/// The hover group and the selection group are set independently. For example, a selected
		/// Normal tile whose model has no ItemAction goes to SelectedWithoutOptions, while a
		/// selected ItemsIndicator tile goes to Selected whatever its action.
		/// </summary>
		private void UpdateVisualState()
		{
            if (isMouseOver)
                VisualStateManager.GoToState(this, "MouseOver", true);
            else
                VisualStateManager.GoToState(this, "Normal", true);

		    if (isSelected)
		    {
                if(ViewType == TileMenuItemViewType.Normal && Model.ItemAction == null)
                    VisualStateManager.GoToState(this, "SelectedWithoutOptions", true);
                else
                    VisualStateManager.GoToState(this, "Selected", true);
		    }
            else
            {
                VisualStateManager.GoToState(this, "UnSelected", true);
            }
        }

        private void UpdateStyle()
        {
            // Any view type other than ItemsIndicator or Separator gets the regular style key.
            if(viewType == TileMenuItemViewType.ItemsIndicator)
                ThemeManager.SetStyleKey(this, "TileMenuItemViewIndicatorStyle");
            else if(viewType == TileMenuItemViewType.Separator)
                ThemeManager.SetStyleKey(this, "TileMenuItemViewSeparatorStyle");
            else
                ThemeManager.SetStyleKey(this, "TileMenuItemViewStyle");
        }

        private void ShowOptions()
        {
            if (owner != null && owner.ShowOptionsHandler != null)
                owner.ShowOptionsHandler(this);
        }

        private void HideOptions()
        {
            if (owner != null && owner.HideOptionsHandler != null)
                owner.HideOptionsHandler(this);
        }

        #region Events
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }

    /// <summary>
    /// Carries the clicked view; the parameterless constructor leaves View null.
    /// </summary>
    public class TileMenuItemViewEventArgs : EventArgs
    {
        public TileMenuItemViewEventArgs()
        {
            
        }

        public TileMenuItemViewEventArgs(TileMenuItemView view)
        {
            View = view;
        }

        public TileMenuItemView View { get; set; }
    }

    /// <summary>
    /// Carries a model item rather than a view, and nothing in this file raises an event with it.
    /// </summary>
    public class TileMenuItemEventArgs : EventArgs
    {
        public TileMenuItemEventArgs()
        {
         
        }

        public TileMenuItemEventArgs(TileMenuItem item)
        {
            Item = item;
        }
        public TileMenuItem Item { get; set; }
    }
}
