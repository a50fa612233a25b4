/*
 * Hosts a ContextEditor inside a templated popup so the owning MatrixElementEditor can edit a
 * remote context, and reports changes and closing back to that owner. InitializeEditor clears any
 * earlier session, builds a RemoteContextBuilder from the owner's RemoteContextId and waits for
 * ContextCreated. That handler hooks NodeChanged, which marks the owner dirty, and EditComplete,
 * which unhooks both and closes the owner. The template's confirm and cancel buttons end the edit,
 * or close the owner directly when no context exists yet. The popup connector parts are shifted
 * vertically so they line up with the edited element.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Core;
using DecisionsFramework;

namespace Welnotec.Designers.Reports.Matrix.Editors
{
    /// <summary>
    /// OnApplyTemplate looks these parts up by name, and the confirm and cancel buttons are
    /// null-checked, so a template without them still loads.
    /// </summary>
    [TemplatePart(Name = ConfirmChangesElementName, Type = typeof(ButtonBase))]
    [TemplatePart(Name = InnerPopupConnectorElementName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = CancelChangesElementName, Type = typeof(ButtonBase))]
    [TemplatePart(Name = OuterPopupConnectorElementName, Type = typeof(FrameworkElement))]
    public class MatrixEditorContent : ContentControl
    {
        private const string ConfirmChangesElementName = "PART_ConfirmChanges";
        private const string CancelChangesElementName = "PART_CancelChanges";
        private const string OuterPopupConnectorElementName = "PART_OuterPopupConnector";
        private const string InnerPopupConnectorElementName = "PART_InnerPopupConnector";

        /// <summary>
        /// Created once in the constructor and reused by every InitializeEditor call;
        /// OnApplyTemplate places it as this control's Content.
        /// </summary>
        ContextEditor editor;
        /// <summary>
        /// Replaced on each InitializeEditor call.
        /// </summary>
        ContextBuilder contextBuilder;

        ButtonBase confirmChanges;
        ButtonBase cancelChanges;
        ContentPresenter contentPresenter;

        FrameworkElement outerPopupConnector;
        FrameworkElement innerPopupConnector;

        /// <summary>
        /// Set when the context is created and cleared on EditComplete; it is kept so the
        /// NodeChanged handler can later be detached from the same instance.
        /// </summary>
        IContextProvider context;

        private static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(MatrixEditorContent), new PropertyMetadata("Edit"));
        public string Title
        {
            get
            {
                return (string)GetValue(TitleProperty);
            }
            set
            {
                SetValue(TitleProperty, value);
            }
        }

        public MatrixEditorContent()
        {
            // The style supplies the template that holds the PART_ elements fetched in
            // OnApplyTemplate.
            this.Style = MatrixResources.MatrixEditorContent;

            this.editor = new ContextEditor();
            this.editor.HideFirstLevel = true;
            this.editor.DisplayObjectEditors = false;
            // The editor shows no OK/Cancel buttons; the template's confirm and cancel parts call
            // EndEdit instead.
            this.editor.ShowOkCancelButtons = false;
        }


        MatrixElementEditor bsp;
        public MatrixElementEditor Owner
        {
            get { return this.bsp; }
            set { this.bsp = value; }
        }

        public Point AttachedElementOffset
        {
            set
            {
                TranslateTransform transform = this.outerPopupConnector.RenderTransform as TranslateTransform;
                transform.Y = value.Y;

                transform = this.innerPopupConnector.RenderTransform as TranslateTransform;
                transform.Y = value.Y;
            }
        }

        public void InitializeEditor()
        {
            // Detaches handlers from the previous context and clears the old builder before a new
            // one is attached.
            this.ResetEditor();

            // With no owner there is no RemoteContextId, so the editor stays empty after the
            // reset.
            if (this.Owner == null)
                return;

            this.contextBuilder = new RemoteContextBuilder(this.Owner.RemoteContextId, false);
            this.editor.SetContextBuilder(this.contextBuilder);
            this.contextBuilder.ContextCreated += new EventHandler(this.OnContextCreated);
        }

        void OnContextCreated(object sender, EventArgs e)
        {
            // The handler removes itself, so it runs only once per builder; a new delegate removes
            // it because delegate equality compares target and method.
            this.contextBuilder.ContextCreated -= new EventHandler(this.OnContextCreated);

            this.context = this.editor.Context;
            if (this.context != null)
                this.context.NodeChanged += new ContextProviderNodeChangedHandler(this.OnContextNodeChanged);

            // EditComplete is hooked only after a context exists, so ending an edit is tied to
            // this session.
            this.editor.EditComplete += new EventHandler(this.OnEditorCompleted);
        }

        void OnEditorCompleted(object sender, EventArgs e)
        {
            if (this.context != null)
                this.context.NodeChanged -= new ContextProviderNodeChangedHandler(this.OnContextNodeChanged);
            this.context = null;

            this.editor.EditComplete -= new EventHandler(this.OnEditorCompleted);

            if (this.Owner != null)
                this.Owner.Close(this.editor.DialogResult ?? false);
        }

        void OnContextNodeChanged(IContextProvider sender, ContextProviderEventArgs args)
        {
            // Every node change in the context marks the owner as having unsaved edits.
            if (this.Owner != null)
                this.Owner.OnEditGotDirty();
        }

        void ResetEditor()
        {
            if (this.context != null)
                this.context.NodeChanged -= new ContextProviderNodeChangedHandler(this.OnContextNodeChanged);

            this.editor.EditComplete -= new EventHandler(this.OnEditorCompleted);

            this.editor.SetContextBuilder(null);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.contentPresenter = (ContentPresenter)GetTemplateChild("contentPresenter");

            this.outerPopupConnector = GetTemplateChild(OuterPopupConnectorElementName) as FrameworkElement;
            this.innerPopupConnector = GetTemplateChild(InnerPopupConnectorElementName) as FrameworkElement;

            // The editor is set as Content on each template application, so a new template still
            // shows it.
            this.Content = this.editor;

            // When the template is reapplied, handlers on the old buttons are removed first, so
            // the old buttons no longer trigger confirm or cancel.
            if (this.confirmChanges != null)
                this.confirmChanges.Click -= new RoutedEventHandler(this.OnConfirmChangesClick);
            this.confirmChanges = (ButtonBase)GetTemplateChild(ConfirmChangesElementName);
            if (this.confirmChanges != null)
                this.confirmChanges.Click += new RoutedEventHandler(this.OnConfirmChangesClick);

            if (this.cancelChanges != null)
                this.cancelChanges.Click -= new RoutedEventHandler(this.OnCancelChangesClick);
            this.cancelChanges = (ButtonBase)GetTemplateChild(CancelChangesElementName);
            if (this.cancelChanges != null)
                this.cancelChanges.Click += new RoutedEventHandler(this.OnCancelChangesClick);
        }

        /// <summary>
        /// Centres each connector on the edited element's midline: for offset.Y 100, connector
        /// height 20 and element height 30, Y = 100 - 10 + 15 = 105.
        /// </summary>
        public void SetAttachedElementOffset(Point offset)
        {
            // Set the Y-offset of the popup connectors so that its positioned to the current selected element.
            TranslateTransform transform = this.outerPopupConnector.RenderTransform as TranslateTransform;
            // A connector whose RenderTransform is not a TranslateTransform is left where it is.
            if (transform != null)
                transform.Y = (offset.Y - (this.outerPopupConnector.ActualHeight / 2)) + (Owner.EditedDimension.ActualHeight / 2);

            transform = this.innerPopupConnector.RenderTransform as TranslateTransform;
            if (transform != null)
                transform.Y = (offset.Y - (this.innerPopupConnector.ActualHeight / 2)) + (Owner.EditedDimension.ActualHeight / 2);
        }

        /// <summary>
        /// Input counts as valid when no context has been built yet or when the context reports
        /// zero invalid reasons.
        /// </summary>
        private bool IsValid()
        {
            if ((contextBuilder.Context == null) || contextBuilder.Context.GetInvalidReasons().Length==0)
                return true;

            return false;
        }

        void OnConfirmChangesClick(object sender, RoutedEventArgs e)
        {
            // Invalid input keeps the popup open, so the user can correct it.
            if (!IsValid())
                return;

            // EndEdit(true) leads to EditComplete, and OnEditorCompleted then closes the owner;
            // without a context the owner is closed directly as not accepted.
            if (this.editor.Context != null)
                this.editor.EndEdit(true);
            else
                if (Owner != null)
                    Owner.Close(false);
        }

        void OnCancelChangesClick(object sender, RoutedEventArgs e)
        {
            // Mirrors confirm but passes false, so the edit is discarded and nothing is validated.
            if (this.editor.Context != null)
                this.editor.EndEdit(false);
            else
                if (Owner != null)
                    Owner.Close(false);
        }
    }
}
