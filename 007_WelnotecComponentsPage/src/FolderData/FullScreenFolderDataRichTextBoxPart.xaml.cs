/*
 * Code-behind for a user control whose content comes from its XAML, loaded by InitializeComponent
 * in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Welnotec.Components.Page.FolderData
{
	public partial class FullScreenFolderDataRichTextBoxPart : UserControl
	{
		public FullScreenFolderDataRichTextBoxPart()
		{
			// Required to initialize variables
			InitializeComponent();
		}
	}
}
