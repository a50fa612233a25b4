using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using C1.Silverlight.RichTextBox.Documents;
using NorbeTix.UI.Providers;

namespace NorbeTix.UI.Controls.RichText.Internal
{
    [TemplatePart(Name = "txt", Type = typeof(TextBlock))]
    public partial class DataFieldElement : ContentControl, IRichUIElement
    {
        /// <summary>
        /// This is reset in OnApplyTemplate so the first UpdateVisualState always calls GoToState
        /// on the new template.
        /// </summary>
        private string lastVisualState = string.Empty;
        private TextBlock txt = null;
        /// <summary>
        /// This holds the inline that represents this element in the editor. While it is null,
        /// Delete is disabled and DeleteSelf does nothing.
        /// </summary>
        private C1Inline container = null;

        /// <summary>
        /// Initializes a new instance of the DataFieldElement class.
        /// </summary>
        /// <param name="fieldKey">The field key.</param>
        internal DataFieldElement(string fieldKey)
            : this()
        {
            FieldKey = fieldKey;
        }

        /// <summary>
        /// Initializes a new instance of the DataFieldElement class.
        /// </summary>
        internal DataFieldElement(XElement element)
            : this()
        {
            SetElement(element);
        }

        /// <summary>
        /// Initializes a new instance of the DataFieldElement class.
        /// </summary>
        private DataFieldElement()
        {
            InitializeComponent();
        }


        string fieldKey;

        /// <summary>
        /// Gets or sets the input.
        /// </summary>
        /// <value>The input.</value>
        internal string FieldKey
        {
            get { return fieldKey; }
            set
            {
                // The TextBlock exists only after the template is applied. Until then,
                // OnApplyTemplate copies the key over.
                if (fieldKey != value)
                {
                    fieldKey = value;
                    if (txt != null) txt.Text = string.IsNullOrWhiteSpace(fieldKey) ? "[n/a]" : fieldKey;
                }
            }
        }



        #region IRichUIElement Members

        /// <summary>
        /// Pull new data from source.
        /// </summary>
        public void RunAction()
        {
            //Nothing
        }

        /// <summary>
        /// Shows the context menu.
        /// </summary>
        public void ShowContextMenu()
        {
            // Delete is greyed out until SetDesignContainer has given this element an editor
            // inline to remove.
            ContextMenuItem deleteItem = new ContextMenuItem("Delete", string.Empty, new Action<ContextMenuItem>(DeleteSelf), false)
            {
                Disabled = container == null
            };

            ContextMenuItem selectFieldItem = new ContextMenuItem("Select Data Field", string.Empty, new Action<ContextMenuItem>(SelectNewDataField), false);

            var cm = new ContextMenuView(new[] { deleteItem, selectFieldItem })
            {
                AutoCloseMenu = true,
                AutoHideMenu = true,
                Highlighted = true,
                HasIcons = true
            };
            cm.ShowAtRight(this);
        }

        private void DeleteSelf(ContextMenuItem item)
        {
            if (container == null)
                return;
            // The editor is found through the provider lookup. Without an enclosing
            // MergeRichTextEditor, both menu actions do nothing.
            var editor = this.GetProvidedStuff<MergeRichTextEditor>();
            if (editor == null)
                return;

            editor.DeleteInline(container);
        }

        private void SelectNewDataField(ContextMenuItem item)
        {
            var editor = this.GetProvidedStuff<MergeRichTextEditor>();
            if (editor == null)
                return;
      
            editor.SelectNewField(this);
        }

        /// <summary>
        /// Sets RunAction stuff from element.
        /// </summary>
        /// <param name="element">The element.</param>
        public void SetElement(XElement element)
        {
            // Only "input" elements are accepted. An input without a name attribute keeps the
            // current key.
            if (element == null || element.Name != "input")
                throw new InvalidOperationException("Invalid element type.");

            var nameAttr = element.Attribute("name");
            if (nameAttr != null)
                FieldKey = nameAttr.Value;
        }

        /// <summary>
        /// Gets RunAction stuff as element.
        /// </summary>
        /// <returns>XElement.</returns>
        public XElement GetElement()
        {
            var element = new XElement("input");
            // This writes the same "input"/"name" shape that SetElement reads, so the two
            // round-trip.
            element.SetAttributeValue("name", fieldKey);

            return element;
        }

        /// <summary>
        /// Gets the C1 in-line to add to the RichTextDocument.
        /// </summary>
        /// <returns>The inline.</returns>
        public C1.Silverlight.RichTextBox.Documents.C1Inline GetRuntimeView()
        {
            // At runtime the field shows as "[key]".
            return new C1Run()
            {
                Text = string.Format("[{0}]", fieldKey)
            };
        }

        /// <summary>
        /// Gets the C1 in-line to add to the RichTextDocument.
        /// </summary>
        public C1.Silverlight.RichTextBox.Documents.C1Inline GetDesignTimeView()
        {
            // At design time the field is a non-editable hyperlink showing "<<key>>". This keeps
            // the placeholder from being typed into and marks it apart from plain text.
            var hyp = new C1Hyperlink()
            {
                IsEditable = false
            };

            var run = new C1Run()
            {
                Text = string.Format("<<{0}>>", fieldKey),
                Cursor = Cursors.Arrow
            };


            hyp.Inlines.Add(run);

            return hyp;
        }

        ///<summary>
        /// Sets the in-line that represents this UI element in the rich text editing surface.
        ///</summary>
        ///<param name="container"></param>
        public void SetDesignContainer(C1.Silverlight.RichTextBox.Documents.C1Inline container)
        {
            this.container = container;
        }


        #endregion



        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            txt = GetTemplateChild("txt") as TextBlock;
            // This repeats the FieldKey setter text rule, "[n/a]" for a blank key, for keys set
            // before the template existed.
            if (txt != null) txt.Text = string.IsNullOrWhiteSpace(fieldKey) ? "[n/a]" : fieldKey;
            lastVisualState = string.Empty;
            UpdateVisualState();
        }

        private void UpdateVisualState()
        {
            string newVisualState = "Normal";

            if (lastVisualState != newVisualState)
            VisualStateManager.GoToState(this, lastVisualState = newVisualState, true);
        }

    }
}
