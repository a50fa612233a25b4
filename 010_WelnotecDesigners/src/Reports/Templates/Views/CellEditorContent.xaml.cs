/*
 * Hosts the edit panel for one template cell and writes the edited values back to the cell's
 * model. InitializeEditor picks, once, an editor control matching the model's subtype (spacer,
 * text, field or image) and hands the field and image editors the owner's data loaders.
 * OnApplyTemplate puts that editor in as Content and hooks up the confirm and cancel buttons from
 * the template. Confirm copies the editor's values into the model, building a new style for
 * spacer, text and field cells, then closes the owner with commit true. Cancel closes with commit
 * false and leaves the model alone.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;
using DecisionsFramework.ServiceLayer.Utilities;
using NorbeTix.UI.Controls.RichText;

namespace Welnotec.Designers.Reports.Templates.Views
{
    [TemplatePart(Name = ConfirmChangesElementName, Type = typeof(ButtonBase))]
    [TemplatePart(Name = OuterPopupConnectorElementName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = InnerPopupConnectorElementName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = CancelChangesElementName, Type = typeof(ButtonBase))]
    public partial class CellEditorContent : ContentControl
    {
        private const string ConfirmChangesElementName = "PART_ConfirmChanges";
        private const string CancelChangesElementName = "PART_CancelChanges";
        private const string OuterPopupConnectorElementName = "PART_OuterPopupConnector";
        private const string InnerPopupConnectorElementName = "PART_InnerPopupConnector";
        private ButtonBase confirmChanges;
        private ButtonBase cancelChanges;
        private ContentPresenter contentPresenter;
        private FrameworkElement outerPopupConnector;
        private FrameworkElement innerPopupConnector;

        /// <summary>
        /// Created by InitializeEditor. It stays null when the model is none of the four known
        /// subtypes; Content then ends up empty, and confirm changes nothing before closing.
        /// </summary>
        private FrameworkElement editor;

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
        private static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(CellEditorContent), new PropertyMetadata("Edit"));

        public CellEditorContent()
        {
            InitializeComponent();
        }

        private DataTemplateEditor owner;
        public DataTemplateEditor Owner { get => owner; set => owner = value; }

        /// <summary>
        /// Does nothing without an Owner. Owner.EditedElement must be set, since its Model decides
        /// which editor is built.
        /// </summary>
        public void InitializeEditor()
        {
            if (this.Owner == null) return;

            // The editor is built once per content instance, so a later call keeps the first
            // editor even if the edited model has changed.
            if (this.editor == null)
            {
                if (Owner.EditedElement.Model is CellSpacerTemplateModel)
                {
                    editor = new CellSpacerModelEditor()
                    {
                        Model = (CellSpacerTemplateModel)Owner.EditedElement.Model
                    };
                }
                else if (Owner.EditedElement.Model is CellTextTemplateModel)
                {
                    editor = new CellTextModelEditor()
                    {
                        Model = (CellTextTemplateModel)Owner.EditedElement.Model
                    };
                }
                else if (Owner.EditedElement.Model is CellFieldTemplateModel)
                {
                    // Only the field editor receives DataLoader, and only the image editor
                    // receives ImagesDataLoader.
                    editor = new CellFieldModelEditor()
                    {
                        Model = (CellFieldTemplateModel)Owner.EditedElement.Model,
                        DataLoader = Owner.DataLoader
                    };
                }
                else if (Owner.EditedElement.Model is CellImageTemplateModel)
                {
                    editor = new CellImageModelEditor()
                    {
                        Model = (CellImageTemplateModel)Owner.EditedElement.Model,
                        ImagesDataLoader = Owner.ImagesDataLoader
                    };
                }
            }

            ResetEditor();
        }
        private void ResetEditor()
        {

        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.contentPresenter = this.GetTemplateChild("contentPresenter") as ContentPresenter;
            this.outerPopupConnector = this.GetTemplateChild(OuterPopupConnectorElementName) as FrameworkElement;
            this.innerPopupConnector = this.GetTemplateChild(InnerPopupConnectorElementName) as FrameworkElement;

            // InitializeEditor must run before the template is applied; otherwise Content is set
            // to null here.
            this.Content = editor;

            // Each button's handler is removed before the part is fetched again, so reapplying the
            // template neither keeps a subscription on a replaced button nor subscribes twice. A
            // missing part leaves that button unhooked.
            if (this.confirmChanges != null) this.confirmChanges.Click -= OnConfirmChangesClick;
            this.confirmChanges = this.GetTemplateChild(ConfirmChangesElementName) as ButtonBase;
            if (this.confirmChanges != null) this.confirmChanges.Click += OnConfirmChangesClick;

            if (this.cancelChanges != null) this.cancelChanges.Click -= OnCancelChangesClick;
            this.cancelChanges = this.GetTemplateChild(CancelChangesElementName) as ButtonBase;
            if (this.cancelChanges != null) this.cancelChanges.Click += OnCancelChangesClick;
        }

        private bool IsValid()
        {
            return true;
        }

        /// <summary>
        /// Each branch casts editor to the type InitializeEditor chose for the same model subtype.
        /// The checks run in the same order, so a model that still has its original subtype gets
        /// the matching cast.
        /// </summary>
        private void OnConfirmChangesClick(object sender, RoutedEventArgs e)
        {
            if (!IsValid()) return;

            CellTemplateStyle newStyle = null;
            if (Owner.EditedElement.Model is CellSpacerTemplateModel)
            {
                // Spacer cells carry only size: the new style holds just Width and Height, so no
                // other style value is carried into it.
                newStyle = new CellTemplateStyle()
                {
                    Width = ((CellSpacerModelEditor)editor).ItemWidth,
                    Height = ((CellSpacerModelEditor)editor).ItemHeight
                };
                ((CellSpacerTemplateModel)Owner.EditedElement.Model).SetEditStyle(newStyle);
            }
            else if (Owner.EditedElement.Model is CellTextTemplateModel)
            {
                ((CellTextTemplateModel)Owner.EditedElement.Model).Text = ((CellTextModelEditor)editor).Text;
                // The text goes straight onto the model. Everything visual goes into a fresh
                // style, applied through SetEditStyle.
                newStyle = new CellTemplateStyle()
                {
                    TextAttributes = ((CellTextModelEditor)editor).TextAttributes,
                    HorizontalAlignment = ((CellTextModelEditor)editor).CellHorizontalAlignment,
                    VerticalAlignment = ((CellTextModelEditor)editor).CellVerticalAlignment,
                    Background = ((CellTextModelEditor)editor).ElementBackground,
                    Width = ((CellTextModelEditor)editor).ItemWidth,
                    Height = ((CellTextModelEditor)editor).ItemHeight,
                    TextMaxChars = ((CellTextModelEditor)editor).TextMaxChars,
                    TextWrapping = ((CellTextModelEditor)editor).TextWrapping
                };
                ((CellTextTemplateModel)Owner.EditedElement.Model).SetEditStyle(newStyle);
            }
            else if (Owner.EditedElement.Model is CellFieldTemplateModel)
            {
                // Field cells also put the width length type and minimum width into the style.
                // Field name, title, format and null string are set on the model before
                // SetEditStyle is called last.
                newStyle = new CellTemplateStyle()
                {
                    TextAttributes = ((CellFieldModelEditor)editor).TextAttributes,
                    HorizontalAlignment = ((CellFieldModelEditor)editor).CellHorizontalAlignment,
                    VerticalAlignment = ((CellFieldModelEditor)editor).CellVerticalAlignment,
                    Background = ((CellFieldModelEditor)editor).ElementBackground,
                    Width = ((CellFieldModelEditor)editor).ItemWidth,
                    WidthLengthType = ((CellFieldModelEditor)editor).WidthLengthType,
                    MinWidth = ((CellFieldModelEditor)editor).ItemMinWidth,
                    Height = ((CellFieldModelEditor)editor).ItemHeight,
                    TextMaxChars = ((CellFieldModelEditor)editor).TextMaxChars,
                    TextWrapping = ((CellFieldModelEditor)editor).TextWrapping,
                };
                ((CellFieldTemplateModel)Owner.EditedElement.Model).FieldName = ((CellFieldModelEditor)editor).FieldName;
                ((CellFieldTemplateModel)Owner.EditedElement.Model).FieldTitle = ((CellFieldModelEditor)editor).FieldTitle;
                ((CellFieldTemplateModel)Owner.EditedElement.Model).StringFormat = ((CellFieldModelEditor)editor).StringFormat;
                ((CellFieldTemplateModel)Owner.EditedElement.Model).NullString = ((CellFieldModelEditor)editor).NullString;
                ((CellFieldTemplateModel)Owner.EditedElement.Model).SetEditStyle(newStyle);
            }
            else if (Owner.EditedElement.Model is CellImageTemplateModel)
            {
                ((CellImageTemplateModel)Owner.EditedElement.Model).FieldName = ((CellImageModelEditor)editor).FieldName;
                ((CellImageTemplateModel)Owner.EditedElement.Model).DefaultWidth = ((CellImageModelEditor)editor).DefaultWidth;
                ((CellImageTemplateModel)Owner.EditedElement.Model).DefaultHeight = ((CellImageModelEditor)editor).DefaultHeight;
            }
            // Image cells take no style; their field name and default size were copied directly
            // onto the model above. Every branch ends with this committed close.
            if (this.Owner != null) this.Owner.Close(true);
        }

        private void OnCancelChangesClick(object sender, RoutedEventArgs e)
        {
            // Cancel discards the editor's values: nothing is copied to the model before closing.
            if (this.Owner != null) this.Owner.Close(false);
        }
    }
}
