using DecisionsFramework.ServiceLayer.Services.Approvals;
using NorbeTix.UI.Controls.PropertyGrid;

namespace Welnotec.Editors.Approval
{
    /// <summary>
    /// Property grid editor of an approval chain property: an ApprovalEditor whose confirmed
    /// edits are written back as the property's value.
    /// </summary>
    public class ApprovalChainEditor : LabeledEditorBase
    {
        private readonly ApprovalEditor editor;

        public ApprovalChainEditor()
        {
            // The dialog edits the same chain instance, so the write must not be skipped as equal.
            AlwaysSave = true;
            editor = new ApprovalEditor();
            editor.ApprovalChainChanged += (s, e) => SetValue(editor.ApprovalChain);
            Content = editor;
        }

        public override void ReadValue()
        {
            editor.ApprovalChain = GetValue<ApprovalChain>();
        }
    }
}
