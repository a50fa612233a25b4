using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Themes;

namespace NorbeTix.UI.Controls.Charting.Primitives
{
    /// <summary>
    /// Displays the Text value in the "PART_TextBlock" template part. The look comes from the theme
    /// style key set in the constructor.
    /// </summary>
    [TemplatePart(Name = TextBlockElementName, Type = typeof(TextBox))]
    public class CommentBlock : Control
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the CommentBlock class.
        /// </summary>
        public CommentBlock()
        {
            ThemeManager.SetStyleKey(this, "ChartsPrimitives.CommentBlock");
        }

        #endregion

        #region Text

        #region DependencyProperty

        /// <summary>
        /// Represents the Text dependency property.
        /// </summary>
        private static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(CommentBlock), new PropertyMetadata(string.Empty, OnUpdateText));

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>The text.</value>
        public string Text
        {
            get
            {
                return (string)GetValue(TextProperty);
            }
            set
            {
                SetValue(TextProperty, value);
            }
        }
        #endregion

        #region Callbacks
        /// <summary>
        /// Called when [update text].
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        public static void OnUpdateText(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Text changes are pushed only when the value changes. Nothing is shown until the
            // template part exists.
            var commentControl = d as CommentBlock;

            if (commentControl == null) return;

            commentControl.UpdateCommentText();
        }
        #endregion

        #endregion

        #region Methods

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            textBlock = (TextBlock)GetTemplateChild(TextBlockElementName);
            UpdateCommentText();
          
        }

        #endregion
        #region Event Handlers

        /// <summary>
        /// Copies Text into the template part. It does nothing while OnApplyTemplate has not yet
        /// found the part.
        /// </summary>
        private void UpdateCommentText()
        {
            if (textBlock == null) return;

            textBlock.Text = Text;
        }
        #endregion
        #region Constants

        /// <summary>
        /// Represents the name of the "TextBlock" template part.
        /// </summary>
        private const string TextBlockElementName = "PART_TextBlock";
        #endregion

        #region Fields

        private TextBlock textBlock;
        #endregion
    }
}
