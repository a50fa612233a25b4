/*
 * Displays one template cell in the table template designer, showing a short label derived from
 * its model and switching visual states for hover and selection. Assigning Model moves the
 * PropertyChanged subscription to the new model and recomputes the label. An IsSelected change
 * focuses the view and scrolls it into view. The designer is looked up when the template is
 * applied; clicks become a selection plus an options request, and a model flagged IsNew opens the
 * designer's editor on first load.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;

using NorbeTix.UI.Providers;

namespace Welnotec.Designers.Reports.Templates.Views
{
    public partial class CellDataTemplateView : ContentControl
    {
        /// <summary>
        /// Changing this runs OnModelChanged, which rewires the model subscription and calls
        /// Refresh.
        /// </summary>
        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.Register("Model", typeof(CellDataTemplateModel), typeof(CellDataTemplateView), new PropertyMetadata(null, OnModelChanged));

        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof(string), typeof(CellDataTemplateView), null);

        public static readonly DependencyProperty IsTextProperty =
            DependencyProperty.Register("IsText", typeof(bool), typeof(CellDataTemplateView), new PropertyMetadata(false));

        public static readonly DependencyProperty IsHightlightedProperty =
            DependencyProperty.Register("IsHightlighted", typeof(bool), typeof(CellDataTemplateView), new PropertyMetadata(false));

        /// <summary>
        /// Kept by the mouse enter and leave overrides because ChangeVisualState needs it for the
        /// hover state group.
        /// </summary>
        private bool isMouseOver;
        /// <summary>
        /// Null until OnApplyTemplate finds it, and stays null if nothing provides one; every
        /// designer call is skipped in that case.
        /// </summary>
        private TableTemplateDesigner designer;

        public CellDataTemplateView()
        {
            InitializeComponent();
            this.Loaded += OnViewLoaded;
        }

        private void OnViewLoaded(object sender, RoutedEventArgs e)
        {
            // Unhooks itself so the new-cell editor opens at most once, on the first load.
            this.Loaded -= OnViewLoaded;
            if (this.Model != null && this.Model.IsNew)
            {
                ShowEditor();
            }
        }

        private static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CellDataTemplateView view = d as CellDataTemplateView;
            if (view != null)
            {
                view.UpdateBindings((CellDataTemplateModel)e.OldValue, (CellDataTemplateModel)e.NewValue);
            }
        }

        public CellDataTemplateModel Model
        {
            get { return (CellDataTemplateModel)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }

        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        public bool IsText
        {
            get { return (bool)GetValue(IsTextProperty); }
            set { SetValue(IsTextProperty, value); }
        }

        public bool IsHightlighted
        {
            get { return (bool)GetValue(IsHightlightedProperty); }
            set { SetValue(IsHightlightedProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            designer = this.GetProvidedStuff<TableTemplateDesigner>();
            // Without transitions, the view snaps straight into its starting states.
            ChangeVisualState(false);
        }

        protected override void OnMouseEnter(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            isMouseOver = true;
            ChangeVisualState(true);
        }

        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            isMouseOver = false;
            ChangeVisualState(true);
        }

        protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            // Selection is delegated to the designer; the states are then refreshed and the
            // options are requested.
            if (designer != null) designer.SelectCell(this.Model);
            ChangeVisualState(true);
            ShowOptions();
        }

        /// <summary>
        /// Sets two separate state groups each time: hover (MouseOver or Normal) and selection
        /// (Selected or Unselected). Selection falls to Unselected when Model is null.
        /// </summary>
        private void ChangeVisualState(bool useTransitions)
        {
            if (isMouseOver)
            {
                VisualStateManager.GoToState(this, "MouseOver", useTransitions);
            }
            else
            {
                VisualStateManager.GoToState(this, "Normal", useTransitions);
            }

            if (Model != null && Model.IsSelected)
            {
                VisualStateManager.GoToState(this, "Selected", useTransitions);
            }
            else
            {
                VisualStateManager.GoToState(this, "Unselected", useTransitions);
            }
        }

        private void UpdateBindings(CellDataTemplateModel oldModel, CellDataTemplateModel newModel)
        {
            // Unsubscribing the old model first keeps a replaced model from still updating this
            // view.
            if (oldModel != null)
            {
                oldModel.PropertyChanged -= OnModelPropertyChanged;
            }

            if (newModel != null)
            {
                newModel.PropertyChanged += OnModelPropertyChanged;
            }

            this.Refresh();
        }

        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other model properties are ignored here. The label is only recomputed on a Model
            // change or an explicit Refresh.
            if (e.PropertyName == "IsSelected")
            {
                if (Model.IsSelected)
                {
                    this.Focus();
                    ScrollViewer scrollViewer = this.GetVisualAncestors().OfType<ScrollViewer>().FirstOrDefault();
                    if (scrollViewer != null)
                    {
                        scrollViewer.ScrollIntoView(this);
                    }
                }
                ChangeVisualState(true);
            }
        }

        private void ShowEditor()
        {
            if (designer != null) designer.ShowEditor(this);
        }

        private void ShowOptions()
        {
            if (designer != null) designer.ShowOptions(this);
        }

        /// <summary>
        /// Picks the label by model subtype. A model matching none of the four cases keeps its
        /// previous label.
        /// </summary>
        public void Refresh()
        {
            if (this.Model == null) return;

            if (this.Model is CellSpacerTemplateModel)
            {
                double? width, height;
                width = null;
                height = null;

                if (this.Model.Style != null)
                {
                    width = ((CellSpacerTemplateModel)this.Model).Style.Width;
                    height = ((CellSpacerTemplateModel)this.Model).Style.Height;
                }

                // Example: a spacer style with Width 40 and Height null gives "40 x auto". With no
                // style at all the label is "auto x auto".
                this.Label = "" + (width == null ? "auto" : width.ToString()) + " x " + (height == null ? "auto" : height.ToString());
            }
            else if (this.Model is CellTextTemplateModel)
            {
                this.Label = ((CellTextTemplateModel)this.Model).Text ?? "<Empty Text Cell>";
                // IsText is set for text cells but never cleared here, so it stays true if the
                // model later changes to another kind.
                this.IsText = true;
            }
            else if (this.Model is CellFieldTemplateModel)
            {
                this.Label = ((CellFieldTemplateModel)this.Model).FieldTitle ?? "<Unset Cell>";
            }
            else if (this.Model is CellImageTemplateModel)
            {
                this.Label = "Picture";
            }

            // A selected cell takes keyboard focus on every refresh.
            if (Model.IsSelected) this.Focus();
        }
    }
}
