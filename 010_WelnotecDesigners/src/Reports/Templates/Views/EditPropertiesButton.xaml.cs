/*
 * Shows Text as a hyperlink button's content and marks unsaved changes. When IsDirty is true, the
 * content gets a trailing ' *' and a theme brush becomes the foreground. Otherwise it gets two
 * trailing spaces and the foreground saved when the template was applied. A change to IsDirty
 * updates both, while a change to Text rebuilds only the content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NorbeTix.UI.Themes;

namespace Welnotec.Designers.Reports.Templates.Views
{
    public class EditPropertiesButton : HyperlinkButton
    {
        #region CommonHelpers

        public static readonly DependencyProperty IsDirtyProperty =
            DependencyProperty.Register("IsDirty", typeof (bool), typeof (EditPropertiesButton),
                                        new PropertyMetadata(false, OnIsDirtyChanged));

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof (string), typeof (EditPropertiesButton),
                                        new PropertyMetadata(null, OnTextChanged));

        #endregion

        /// <summary>
        /// Captured in OnApplyTemplate so the clean state can restore that brush.
        /// </summary>
        private Brush initialForeground;

        #region Properties

        public bool IsDirty
        {
            get { return (bool) GetValue(IsDirtyProperty); }
            set { SetValue(IsDirtyProperty, value); }
        }

        private static void OnIsDirtyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = d as EditPropertiesButton;
            if (button != null) button.UpdateForeground();
        }

        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = d as EditPropertiesButton;
            // Same formatting as UpdateForeground, but the foreground is left as it is.
            if (button != null) button.Content = string.Format(button.IsDirty ? "{0} *" : "{0}  ", button.Text);
        }

        public string Text
        {
            get { return (string) GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        #endregion

        #region Init

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Recorded here, once the template is applied, and reused whenever IsDirty turns
            // false.
            initialForeground = Foreground;
            UpdateForeground();
        }

        private void UpdateForeground()
        {
            if (IsDirty)
            {
                Foreground = ThemeManager.Instance.GetBrushByKey("Designer.QuickAdd.HoveredText");
                Content = string.Format("{0} *", Text);
            }
            else
            {
                Foreground = initialForeground;
                Content = string.Format("{0}  ", Text);
            }
        }

        #endregion
    }
}
