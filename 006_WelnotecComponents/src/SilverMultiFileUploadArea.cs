/*
 * Variant of the multiple file upload component with a larger default size. It shows only a text
 * block, a label in the designer and a notice at runtime, while inheriting all configuration,
 * validation and data production.
 */
using NorbeTix.UI.Core;
using System.Windows.Controls;
using System.Windows;
using DecisionsFramework;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using NorbeTix.UI.Core.FormDesignerModel;
using Welnotec.Controls;
using Welnotec.Editors.Controls;

namespace Welnotec.Components
{
	[SilverComponent("Muliple File Upload Area")]
    public class SilverMultiFileUploadArea : SilverMultiFileUpload
    {
        TextBlock tb = new TextBlock();
        /// <summary>
        /// Requests a 400 by 140 area, then sets Content to a text block chosen by the current
        /// mode.
        /// </summary>
        public SilverMultiFileUploadArea()
            : base()
        {
            this.RequestedHeight = 140;
            this.RequestedWidth = 400;
            if (this.IsInDesignMode)
            {
                var textBlock = new TextBlock();
                textBlock.Text = "Multi File Upload Area";
                this.Content = textBlock;
            }

            if (this.IsInRuntimeMode)
            {
                var textBlock = new TextBlock();
                textBlock.Text = "Multi File Upload Area, not supported in Silverlight";
                textBlock.TextWrapping = System.Windows.TextWrapping.Wrap;

                this.Content = textBlock;
            }
        }
    }
}
