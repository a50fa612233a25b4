/*
 * Hosts the property panel shown inside the behavior drop-down. InitializeEditor builds a
 * panel-style context editor once, bound by reflection to the owner's cell model or, if that is
 * null, its slot model. OnApplyTemplate then places that editor as Content and listens for its
 * EditComplete, which closes the owner with commit set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;
using NorbeTix.UI.Controls;
using DecisionsFramework.ServiceLayer.Actions.Common;
using NorbeTix.UI.Core;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI.Controls.PropertyGrid;

namespace Welnotec.Designers.Reports.Templates.Views
{
    [TemplatePart(Name = OuterPopupConnectorElementName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = InnerPopupConnectorElementName, Type = typeof(FrameworkElement))]
    public partial class BehaviorEditorContent : ContentControl
    {
        private const string OuterPopupConnectorElementName = "PART_OuterPopupConnector";
        private const string InnerPopupConnectorElementName = "PART_InnerPopupConnector";
        private ContentPresenter contentPresenter;
        private FrameworkElement outerPopupConnector;
        private FrameworkElement innerPopupConnector;

        private ContextEditor contextEditor;

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
        private static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(BehaviorEditorContent), new PropertyMetadata("Properties"));

        public BehaviorEditorContent()
        {
            InitializeComponent();
        }

        /// <summary>
        /// BehaviorEditor.Show sets this right after construction; until then InitializeEditor does
        /// nothing.
        /// </summary>
        private BehaviorEditor owner;
        public BehaviorEditor Owner { get => owner; set => owner = value; }

        public void InitializeEditor()
        {
            if (this.Owner == null) return;

            // Built only once; later calls keep the existing editor and its context.
            if (this.contextEditor == null)
            {
                this.contextEditor = new ContextEditor()
                {
                    ShowOkCancelButtons = true,
                    HideFirstLevel = true,
                    EditorType = PropertyEditorType.Panel,
                };

                // The cell model wins when both models are set. With neither, the editor gets no
                // context builder.
                if (Owner.CellTemplateModel != null)
                {
                    this.contextEditor.SetContextBuilder(new KnownContextBuilder(new ReflectionContextProvider(Owner.CellTemplateModel)));
                }
                else if(Owner.SlotInfoModel != null)
                {
                    this.contextEditor.SetContextBuilder(new KnownContextBuilder(new ReflectionContextProvider(Owner.SlotInfoModel)));
                }
            }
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

            // If the editor has not been built yet, Content is left untouched. The handler is
            // removed before it is added, so a template applied more than once still subscribes
            // only once.
            if (this.contextEditor != null)
            {
                this.contextEditor.EditComplete -= OnEditComplete;
                this.Content = this.contextEditor;
                this.contextEditor.EditComplete += OnEditComplete;
            }
        }

        /// <summary>
        /// Any end of the edit signalled through EditComplete closes the owner with commit set to
        /// true.
        /// </summary>
        private void OnEditComplete(object sender, EventArgs e)
        {
            if (this.Owner != null) this.Owner.Close(true);
        }
    }
}
