using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Dialogs;

namespace Welnotec.Host.Actions.UI
{
    /// <summary>
    /// Body of the approve/reject dialog: the confirm text and, when asked for, a notes box. OK
    /// approves and Cancel rejects, so Validate(true) checks the approve rule and Validate(false)
    /// the reject rule.
    /// </summary>
    public partial class ApproveRejectEditor : UserControl, IValidableEditor
    {
        private bool needNotes;

        public ApproveRejectEditor()
        {
            InitializeComponent();
        }

        public bool NeedNotes
        {
            get { return needNotes; }
            set
            {
                needNotes = value;
                Visibility visibility = value ? Visibility.Visible : Visibility.Collapsed;
                lbNotes.Visibility = visibility;
                tbNotes.Visibility = visibility;
            }
        }

        public string ConfirmText
        {
            get { return lbConfirm.Text; }
            set { lbConfirm.Text = value ?? string.Empty; }
        }

        public bool RequireApproveNotes { get; set; }

        public bool RequireRejectNotes { get; set; }

        /// <summary>Null when the dialog asks for no notes.</summary>
        public string Notes
        {
            get { return needNotes ? tbNotes.Text : null; }
        }

        public string[] Validate(bool? dialogResult)
        {
            if (!needNotes || !string.IsNullOrEmpty(tbNotes.Text) || dialogResult == null)
                return null;
            if (dialogResult == true && RequireApproveNotes)
            {
                tbNotes.Focus();
                return new[] { "Notes are required to approve." };
            }
            if (dialogResult == false && RequireRejectNotes)
            {
                tbNotes.Focus();
                return new[] { "Notes are required to reject." };
            }
            return null;
        }
    }
}
