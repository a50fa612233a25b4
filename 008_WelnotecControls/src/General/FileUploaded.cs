/*
 * Handler signature for FileUpload's event, carrying the selected files.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welnotec.Controls.General
{
	public delegate void FileUploaded(object sender, FileUploadedEventArgs e );
}
