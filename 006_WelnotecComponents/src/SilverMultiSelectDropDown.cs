/*
 * Derives from SilverCombo but replaces its display with a bordered text label sized 200 by 200.
 * In runtime or preview the label shows a notice that the view is available only in the HTML
 * portal. Clearing the template keeps the inherited ComboBox look from replacing that content. The
 * output is reported as a Complex selection.
 */
using System;
using System.Collections.Generic;
using NorbeTix.UI.Forms;
using DecisionsFramework;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using DecisionsFramework.Design.Properties;

namespace Welnotec.Components
{
    public class SilverMultiSelectDropDown : SilverCombo
    {
        public SilverMultiSelectDropDown()
            : base()
        {
            RequestedHeight = 200;
            RequestedWidth = 200;
        }

        public override void Initialize()
        {
            Border border = new Border();
            border.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 135, 206, 250));
            border.BorderThickness = new Thickness(1);
            border.VerticalAlignment = VerticalAlignment.Stretch;
            border.HorizontalAlignment = HorizontalAlignment.Stretch;
            TextBlock text = new TextBlock();
            text.Text = "[Multi Select Drop Down]";
            text.TextWrapping = TextWrapping.Wrap;
            border.Child = text;

            this.Content = border;

            if ((this.IsInRuntimeMode) || (this.IsInPreviewMode))
                text.Text = "Multi Select Drop Down View is only available in HTML portal";
        }


        public override void ConsumeData(IDictionary<string, Object> data)
        {
            //placeholder
        }

        public override void SetSelectedItems(Tuple<string, object>[] items)
        {
            //placeholder
        }

        public override void OnApplyTemplate()
        {
            // Clearing the template before base handling keeps the inherited ComboBox template
            // from being applied, leaving the Content border visible.
            this.Template = null;
            base.OnApplyTemplate();
        }

        protected override void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            //placeholder
        }


        /// <summary>
        /// Reports Complex regardless of any configured property.
        /// </summary>
        public override OutputSelectionType GetOutputType()
        {
            return OutputSelectionType.Complex;
        }
    }
}
