/*
 * Shows a title box and one of two description boxes. Setup stores the text type and the ensure
 * flags, shows the box that fits the type, fills the label and then copies any current values in.
 * Title and Description read and write the boxes directly, and Description picks its box from the
 * stored text type, so Setup has to run before values are set or read. GetAnswer packs both texts,
 * and Validate enforces the ensure flags only when OK is pressed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Dialogs;
using DecisionsFramework.ServiceLayer.Actions.Common;

namespace Welnotec.Host.Actions.UI
{
    /// <summary>
    /// Edits a title and a description. The description is plain text, or HTML in the rich text
    /// box when the action's text type is Html; the ensure flags make either part required on OK.
    /// </summary>
    public partial class GetTitleAndDescriptionControl : UserControl, IValidableEditor
    {
        /// <summary>
        /// Read on every Description get and set, so the box that is read is always the one Setup
        /// made visible.
        /// </summary>
        private TextType textType;
        private bool ensureTitle;
        private bool ensureDescription;

        public GetTitleAndDescriptionControl()
        {
            InitializeComponent();
            // Focus is deferred to Loaded so that it is applied once the box is part of the shown
            // tree.
            tbTitle.Loaded += (s, e) => tbTitle.Focus();
        }

        public void Setup(TitleAndDescription current, TextType textType, bool ensureTitle, bool ensureDescription, string label)
        {
            // Stored before the current values are assigned below, because the Description setter
            // uses it to choose a box.
            this.textType = textType;
            this.ensureTitle = ensureTitle;
            this.ensureDescription = ensureDescription;

            bool isHtml = textType == TextType.Html;
            // Exactly one of the two description boxes is visible for any text type.
            tbDescription.Visibility = isHtml ? Visibility.Collapsed : Visibility.Visible;
            rtbDescription.Visibility = isHtml ? Visibility.Visible : Visibility.Collapsed;
            // Only Multiline and Html descriptions take several lines; Default and Text stay on one.
            tbDescription.AcceptsReturn = textType == TextType.Multiline;

            lbLabel.Text = label ?? string.Empty;
            // A null or empty label hides the label line entirely.
            lbLabel.Visibility = string.IsNullOrEmpty(label) ? Visibility.Collapsed : Visibility.Visible;

            // A null current answer leaves both boxes as they are.
            if (current != null)
            {
                Title = current.Title;
                Description = current.Description;
            }
        }

        public string Title
        {
            get { return tbTitle.Text; }
            set { tbTitle.Text = value ?? string.Empty; }
        }

        public string Description
        {
            get { return textType == TextType.Html ? rtbDescription.Html : tbDescription.Text; }
            set
            {
                if (textType == TextType.Html)
                    rtbDescription.Html = value ?? string.Empty;
                else
                    tbDescription.Text = value ?? string.Empty;
            }
        }

        public TitleAndDescription GetAnswer()
        {
            // Builds a new object from the current texts on each call.
            return new TitleAndDescription { Title = Title, Description = Description };
        }

        public string[] Validate(bool? dialogResult)
        {
            // Cancel or a null result skips every check, and a null return means no errors. Only
            // the first failing check is reported: with both flags set and both parts empty, only
            // "Title is empty." comes back.
            if (dialogResult == true)
            {
                if (ensureTitle && string.IsNullOrEmpty(Title))
                {
                    tbTitle.Focus();
                    return new[] { "Title is empty." };
                }
                // Unlike the title check, this one does not move focus.
                if (ensureDescription && string.IsNullOrEmpty(Description))
                {
                    return new[] { "Description is empty." };
                }
            }
            return null;
        }
    }
}
