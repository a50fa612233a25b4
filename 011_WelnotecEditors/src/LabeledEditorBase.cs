using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Core;
using NorbeTix.UI.Controls.PropertyGrid;

namespace Welnotec.Editors
{
    /// <summary>
    /// Base of the property editors that sit beside their label in the property grid: the host
    /// puts the label on the left, and the editor's content is shown through the shared
    /// LabeledEditorTemplate, stretched over the row.
    /// </summary>
    public class LabeledEditorBase : EditorBase
    {
        public LabeledEditorBase()
        {
            ControlTemplate template = EditorsResources.LabeledEditorTemplate;
            if (template != null)
                this.Template = template;
            this.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            this.VerticalContentAlignment = VerticalAlignment.Center;
        }

        public override PropertyEditorLabelPlacement LabelPlacement
        {
            get { return PropertyEditorLabelPlacement.Left; }
        }
    }
}
