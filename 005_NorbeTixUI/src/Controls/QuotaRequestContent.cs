/*
 * Templated content control that, once its template is applied, finds a text block and two buttons
 * by part name and gives each button it finds the shared "Button" theme style key. A part missing
 * from the template leaves its property null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Themes;

namespace NorbeTix.UI.Controls
{
    [TemplatePart(Name = "ConfirmButton", Type = typeof(Button))]
    [TemplatePart(Name = "CancelButton", Type = typeof(Button))]
    public class QuotaRequestContent : ContentControl
    {
        public TextBlock RequestedSpaceTextBlock {get;set;}
        public Button ConfirmButton { get; set; }
        public Button CancelButton { get; set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            RequestedSpaceTextBlock = GetTemplateChild("RquestedSpaceTextBlock") as TextBlock;
            ConfirmButton = GetTemplateChild("ConfirmButton") as Button;
            // The style key is set only when the part exists, so a template without the buttons
            // still applies without error.
            if (ConfirmButton != null) ThemeManager.SetStyleKey(ConfirmButton, "Button");
            CancelButton = GetTemplateChild("CancelButton") as Button;
            if ( CancelButton != null) ThemeManager.SetStyleKey(CancelButton, "Button");
        }
    }
}
