/*
 * Plain data holder for one link-list row: its text, link title, two display flags and a source
 * object.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welnotec.Controls.Editors
{
	public class LinkListItem
	{
		public string Text { get; set; }
		public string LinkTitle { get; set; }
		public bool ShowLink { get; set; }
		public bool ShowRichText { get; set; }
		public object OriginalSource { get; set; } 
	}
}
