/*
 * Event data carrying the files a FileUpload selection set, as passed to its handlers.
 */
using System;
using System.Collections.Generic;

namespace Welnotec.Controls.General
{
	public sealed class FileUploadedEventArgs : EventArgs
	{
		public IEnumerable<System.IO.FileInfo> Files { get; private set; }

		public FileUploadedEventArgs(IEnumerable<System.IO.FileInfo> files)
		{
			this.Files = files;
		}
	}

}
