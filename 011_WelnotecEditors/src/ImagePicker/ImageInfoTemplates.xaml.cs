/*
 * Loads the XAML resources once through a private static instance and exposes the image list item
 * template from them, or null if that resource is absent or is not a DataTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Welnotec.Editors.ImagePicker
{
	public partial class ImageInfoTemplates : UserControl
	{
		private static ImageInfoTemplates instance = new ImageInfoTemplates();
		private ImageInfoTemplates()
		{
			InitializeComponent();
		}

		public static DataTemplate ImageListItemTemplate
		{
			get
			{
				return instance.Resources["ImageItemTemplate"] as DataTemplate;
			}
		}


	}
}
