/*
 * Lets the user pick one or more files through an open-file dialog, shows a summary of the pick
 * and hands the files to listeners. A button click shows the shared dialog. On confirmation the
 * files go through the SelectedFiles setter, which turns null into an empty array, trims to one
 * file unless Multiselect is on, updates the name text and its width, and raises FileUploaded.
 * GetFileData later reads the first file's bytes, while Setup only displays existing data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.IO;
using DecisionsFramework.Data.DataTypes;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Dialogs;

namespace Welnotec.Controls.General
{
	public partial class FileUpload : UserControl
	{		
		/// <summary>
		/// One dialog lives as long as the control, so Filter, FilterIndex and Multiselect persist
		/// between clicks.
		/// </summary>
		private OpenFileDialog dialog;
		private FileInfo[] selectedFiles = null;

		#region Constructor
		public FileUpload()
		{
			this.InitializeComponent();
			dialog = new OpenFileDialog();
			// Runs the setter, so the field starts as an empty array with initial text; no handler
			// exists yet to receive the event.
			SelectedFiles = null;

			this.SizeChanged += FileUpload_SizeChanged;
		}

		void FileUpload_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
		{
			// Leaves room for the button, the label and a 15-unit gap: width 300, button 80 and
			// label 100 give 300 - 195 = 105.
			if (ActualWidth > 0)
				lbFileName.MaxWidth = Math.Max(0, ActualWidth - (bnUpload.ActualWidth + 15 + lbFileLabel.ActualWidth)); // WPF refuses a negative MaxWidth
		}

		void OnUploadButtonClick(object sender, System.Windows.RoutedEventArgs e)
		{
			var result = dialog.ShowDialog();
			// Only an explicit true counts; cancelling keeps the old selection and raises nothing.
			if (result.HasValue && result.Value)
			{
				SelectedFiles = (dialog.Files ?? new FileInfo[0]).ToArray();
			}
		}
		#endregion


		#region UI Props
		public string FileLabelText
		{
			get { return this.lbFileLabel.Text; }
			set
			{
				this.lbFileLabel.Text = value;
				// if the label is empty - hide it.
				if (String.IsNullOrEmpty(value))
				{
					// Collapsed so the label takes no space and the name text can use its width.
					this.lbFileLabel.Visibility = System.Windows.Visibility.Collapsed;
				}
				else
				{
					this.lbFileLabel.Visibility = System.Windows.Visibility.Visible;
				}
			}
		}

		public double ProgressBarValue
		{
			get { return this.progressBar.Value; }
			set { this.progressBar.Value = value; }
		}

		public System.Windows.Visibility ProgressBarVisiblity
		{
			get { return this.progressBar.Visibility; }
			set { this.progressBar.Visibility = value; }
		}

		public string Filter
		{
			get { return dialog.Filter; }
			set { dialog.Filter = value; }
		}

		public int FilterIndex
		{
			get { return dialog.FilterIndex; }
			set { dialog.FilterIndex = value; }
		}

		public bool Multiselect
		{
			get { return dialog.Multiselect; }
			set { dialog.Multiselect = value; }
		}

		public bool FilesSelected
		{
			get { return selectedFiles != null && selectedFiles.Length > 0; }
		}

		public FileInfo[] SelectedFiles
		{
			get { return selectedFiles ?? new FileInfo[0]; }
			set
			{
				selectedFiles = value ?? new FileInfo[0];
				// Read at assignment time: set Multiselect before assigning, or a multi-file array
				// is cut to its first entry.
				if (Multiselect)
				{ // only show the number of selected files.
					// 0 gives '0 files selected', 1 gives '1 file selected', 3 gives '3 files
					// selected'.
					lbFileName.Text = String.Format("{0} file{1} selected", selectedFiles.Length, selectedFiles.Length != 1 ? "s" : "");
				}
				else
				{ // only allow a single file - so take(1) whatever we got.
					selectedFiles = selectedFiles.Take(1).ToArray();

					var selectedFile = selectedFiles.FirstOrDefault();
					if (selectedFile != null)
						lbFileName.Text = String.Format("{0} ({1} bytes)", selectedFile.Name, selectedFile.Length);
					else
						lbFileName.SetTranslationKey("no file selected");
				}

				if (ActualWidth > 0)
					lbFileName.MaxWidth = Math.Max(0, ActualWidth - (bnUpload.ActualWidth + 15 + lbFileLabel.ActualWidth)); // WPF refuses a negative MaxWidth

				// Raised on every assignment, including clears, with the possibly trimmed array.
				OnFileUploaded(selectedFiles);
			}
		}

		public FileInfo SelectedFile
		{
			get { return this.SelectedFiles.FirstOrDefault(); }
			set
			{
				if (value != null)
					this.SelectedFiles = new[] { value };
				else
					this.SelectedFiles = null;
			}
		}

		private FileUploaded _FileUploaded;

		/// <summary>
		/// Occurs after the selected files have been set
		/// </summary>
		public event FileUploaded FileUploaded
		{
			// Lock-free add: swap in the combined list only if no other thread changed the field
			// meanwhile, else retry.
			add
			{
				FileUploaded oldHandler;
				FileUploaded handler = _FileUploaded;
				do
				{
					oldHandler = handler;
					FileUploaded newHandler = (FileUploaded)Delegate.Combine(oldHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref _FileUploaded, newHandler, oldHandler);
				} while (handler != oldHandler);
			}

			remove
			{
				FileUploaded oldHandler;
				FileUploaded handler = _FileUploaded;
				do
				{
					oldHandler = handler;
					FileUploaded newHandler = (FileUploaded)Delegate.Remove(oldHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref _FileUploaded, newHandler, oldHandler);
				} while (handler != oldHandler);
			}
		}

		/// <summary>
		/// Raises the <see cref="E:FileUploaded"/> event.
		/// </summary>
		/// <param name="files">The selected files.</param>
		private void OnFileUploaded(IEnumerable<FileInfo> files)
		{
			if (_FileUploaded != null)
				_FileUploaded(this, new FileUploadedEventArgs(files));
		}

		/// <summary>
		/// Display only: the selection, FilesSelected and the event are untouched; null Contents
		/// shows as 0 bytes.
		/// </summary>
		public void Setup(FileData data)
		{
			if (data != null && !String.IsNullOrEmpty(data.FileName))
			{
				lbFileName.Text = String.Format("{0} ({1} bytes)", data.FileName, (data.Contents ?? new byte[0]).Length);
			}
			else
			{
				lbFileName.SetTranslationKey("There are no files selected.");
			}
		}

		/// <summary>
		/// Both the label and the file-name block get the same values through chained assignment.
		/// </summary>
		public void UpdateTextBlockStyle(System.Windows.Media.FontFamily fontFamily, double fontSize, System.Windows.Media.Brush foreground, System.Windows.FontWeight fontWeight, System.Windows.FontStyle fontStyle, System.Windows.TextDecorationCollection textDecorations)
		{
			this.lbFileLabel.FontFamily =
				this.lbFileName.FontFamily = fontFamily;

			this.lbFileLabel.FontSize =
				this.lbFileName.FontSize = fontSize;

			this.lbFileLabel.Foreground =
				this.lbFileName.Foreground = foreground;

			this.lbFileLabel.FontWeight =
				this.lbFileName.FontWeight = fontWeight;

			this.lbFileLabel.FontStyle =
				this.lbFileName.FontStyle = fontStyle;

			this.lbFileLabel.TextDecorations =
				this.lbFileName.TextDecorations = textDecorations;
		}

		/// <summary>
		/// Reads only the first selected file; returns null when none is selected.
		/// </summary>
		public FileData GetFileData()
		{
			FileInfo file = this.SelectedFile;
			if (file == null)
				return null;

			FileData fileData = new FileData { FileName = file.Name };

			// get the binary file data.
			try
			{
				using (var stream = file.OpenRead())
				{
					using (var reader = new BinaryReader(stream))
					{
						byte[] content = new byte[file.Length];
						reader.Read(content, 0, content.Length);
						fileData.Contents = content;
					}
				}
			}
			catch (Exception ex)
			{
				// The error is shown, then rethrown, so callers get the exception and no FileData.
				MessageDialog.Error(ex.Message);
				throw;
			}

			return fileData;
		}
		#endregion
	}
}
