/*
 * Wraps an inner tags control and passes DenyCreateNewTags, Hint and GetCurrentTags straight
 * through to it. Callers therefore read and configure tags without reaching into the inner
 * control.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Welnotec.Host.Views
{
	public partial class CompactTagsPanel : UserControl
	{
		public CompactTagsPanel()
		{
			InitializeComponent();
		}

        public bool DenyCreateNewTags
        {
            get
            {
                return tags.DenyCreateNewTags;
            }
            set
            {
                tags.DenyCreateNewTags = value;
            }
        }

        public string Hint
        {
            get
            {
                return tags.Hint;
            }
            set
            {
                tags.Hint = value;
            }
        }

        public string[] GetCurrentTags()
        {
            return tags.GetCurrentTags();
        }
	}
}
