using System;
using System.IO;

namespace Welnotec.Core.IsolatedCache
{
	/// <summary>
	/// One entry of the library cache's index: the file, when it was last changed on the server,
	/// and its size; stored as name, time (ticks) and size.
	/// </summary>
	public sealed class CachedLibraryInfo
	{
		public string FileName { get; set; }

		public DateTime LastUpdate { get; set; }

		public long FileSize { get; set; }

		public static CachedLibraryInfo Read(BinaryReader reader)
		{
			return new CachedLibraryInfo
			{
				FileName = reader.ReadString(),
				LastUpdate = new DateTime(reader.ReadInt64()),
				FileSize = reader.ReadInt64()
			};
		}

		public void Write(BinaryWriter writer)
		{
			writer.Write(this.FileName ?? string.Empty);
			writer.Write(this.LastUpdate.Ticks);
			writer.Write(this.FileSize);
		}
	}
}
