/*
 * Hosts the per-template editor inside the drop-down that CellEditor opens, and writes its values
 * back on confirm. InitializeEditor builds a CellTextEditor or a CellFieldEditor from the edited
 * element's template. OnApplyTemplate sets that editor as Content and wires the confirm and cancel
 * buttons. Confirm copies the editor's properties into the template and calls Owner.Close(true);
 * cancel calls Owner.Close(false) and leaves the template unchanged. SetAttachedElementOffset,
 * called by CellEditor on each layout pass, shifts the two connector parts so they stay centred on
 * the element.
 */
using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Welnotec.Designers.Reports.Templates
{
    [TemplatePart(Name = OuterPopupConnectorElementName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = InnerPopupConnectorElementName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = ConfirmChangesElementName, Type = typeof(ButtonBase))]
    [TemplatePart(Name = CancelChangesElementName, Type = typeof(ButtonBase))]
    public partial class CellEditorContent : ContentControl
    {
        private const string ConfirmChangesElementName = "PART_ConfirmChanges";
        private const string CancelChangesElementName = "PART_CancelChanges";
        private const string OuterPopupConnectorElementName = "PART_OuterPopupConnector";
        private const string InnerPopupConnectorElementName = "PART_InnerPopupConnector";

        /// <summary>
        /// Defaults to "Edit" when nothing sets Title.
        /// </summary>
        private static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(CellEditorContent), new PropertyMetadata("Edit"));

        private ButtonBase confirmChanges;
        private ButtonBase cancelChanges;
        private ContentPresenter contentPresenter;
        private FrameworkElement outerPopupConnector;
        private FrameworkElement innerPopupConnector;
        private FrameworkElement editor;
		/// <summary>
		/// Set by CellEditor when it creates this content; InitializeEditor does nothing until it
		/// is set.
		/// </summary>
		private CellEditor owner;

		public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public CellEditorContent()
        {
            InitializeComponent();
        }

        public CellEditor Owner
        {
            get => this.owner; 
            set => this.owner = value;
        }

        public Point AttachedElementOffset { set 
            {
                var transform = outerPopupConnector.RenderTransform as TranslateTransform;
                transform.Y = value.Y;

                transform = innerPopupConnector.RenderTransform as TranslateTransform;
                transform.Y = value.Y;
            }
        }

        /// <summary>
        /// The editor is built only on the first call, chosen by the type of the element's
        /// template. Any other template type leaves editor null and the content empty. Later calls
        /// keep the existing editor.
        /// </summary>
        public void InitializeEditor()
        {
            if (Owner == null) return;

            if (editor == null)
            {
                if (Owner.EditedElement.CellDataTemplate is CellTextTemplate)
                {
                    editor = new CellTextEditor() { CellTemplate = (CellTextTemplate)Owner.EditedElement.CellDataTemplate };
                }
                else if (Owner.EditedElement.CellDataTemplate is CellFieldTemplate)
                {
                    // The field editor also needs the report context to list the fields it can
                    // pick from.
                    editor = new CellFieldEditor() { CellTemplate = (CellFieldTemplate)Owner.EditedElement.CellDataTemplate, ReportContext = Owner.ReportContext };
                }
            }

            ResetEditor();
        }

        private void ResetEditor()
        {
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.contentPresenter = (ContentPresenter)GetTemplateChild("contentPresenter");
            this.outerPopupConnector = GetTemplateChild(OuterPopupConnectorElementName) as FrameworkElement;
            this.innerPopupConnector = GetTemplateChild(InnerPopupConnectorElementName) as FrameworkElement;
            // Content takes the editor built by InitializeEditor; CellEditor.Show builds it before
            // opening the drop-down.
            this.Content = this.editor;

            // Handlers are detached from the previous parts before the lookup, so applying the
            // template again does not stack click handlers.
            if (confirmChanges != null) this.confirmChanges.Click -= OnConfirmChangesClick;
            this.confirmChanges = (ButtonBase)GetTemplateChild(ConfirmChangesElementName);
            if (confirmChanges != null) this.confirmChanges.Click += OnConfirmChangesClick;

            if (cancelChanges != null) this.cancelChanges.Click -= OnCancelChangesClick;
            this.cancelChanges = (ButtonBase)GetTemplateChild(CancelChangesElementName);
            if (cancelChanges != null) this.cancelChanges.Click += OnCancelChangesClick;
        }

        /// <summary>
        /// Centres each connector vertically on the edited element using Y = offset.Y - connector
        /// height / 2 + element height / 2. Example: offset.Y 40, connector height 10 and element
        /// height 20 give 40 - 5 + 10 = 45, so the connector's middle (50) meets the element's
        /// middle (50). Missing parts, or a render transform that is not a TranslateTransform, are
        /// skipped.
        /// </summary>
        public void SetAttachedElementOffset(Point offset)
        {
            if (outerPopupConnector == null) return;
            if (innerPopupConnector == null) return;

            var transform = outerPopupConnector.RenderTransform as TranslateTransform;
            if (transform != null) transform.Y = offset.Y - outerPopupConnector.ActualHeight / 2 + Owner.EditedElement.ActualHeight / 2;

            transform = innerPopupConnector.RenderTransform as TranslateTransform;
            if (transform != null) transform.Y = offset.Y - innerPopupConnector.ActualHeight / 2 + Owner.EditedElement.ActualHeight / 2;
        }

        private bool IsValid()
        {
			return true;
		}

		/// <summary>
		/// Copies the editor's values into the template of the matching type; the casts hold
		/// because InitializeEditor chose the editor by that same type test. Closing with true lets
		/// CellEditor refresh the element and tell its handler the edit was committed.
		/// </summary>
		private void OnConfirmChangesClick(object sender, RoutedEventArgs e)
        {
            if (!IsValid()) return;
            
            if (Owner.EditedElement.CellDataTemplate is CellTextTemplate)
            {
                ((CellTextTemplate)Owner.EditedElement.CellDataTemplate).Text = ((CellTextEditor)editor).Text;
                Owner.EditedElement.CellDataTemplate.IsHidden = ((CellTextEditor)editor).IsHidden;
            }
            else if (Owner.EditedElement.CellDataTemplate is CellFieldTemplate)
            {
                ((CellFieldTemplate)Owner.EditedElement.CellDataTemplate).FieldName = ((CellFieldEditor)editor).FieldName;
                ((CellFieldTemplate)Owner.EditedElement.CellDataTemplate).FieldTitle = ((CellFieldEditor)editor).FieldTitle;
                ((CellFieldTemplate)Owner.EditedElement.CellDataTemplate).StringFormat = ((CellFieldEditor)editor).StringFormat;
                ((CellFieldTemplate)Owner.EditedElement.CellDataTemplate).NullString = ((CellFieldEditor)editor).NullString;
                Owner.EditedElement.CellDataTemplate.IsHidden = ((CellFieldEditor)editor).IsHidden;
            }

            if (Owner != null) Owner.Close(true);
		}

        /// <summary>
        /// Closes without touching the template, so the editor's values are dropped.
        /// </summary>
        private void OnCancelChangesClick(object sender, RoutedEventArgs e)
        {
            if (Owner != null) Owner.Close(false);
        }
    }
}
