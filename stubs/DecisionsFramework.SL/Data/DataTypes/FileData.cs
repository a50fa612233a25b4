// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): a file's description and
// a file with its contents, as the server lists and hands out files (XML-serializable).
using System;

namespace DecisionsFramework.Data.DataTypes
{
    public partial class FileInfoData
    {
        public string FileName { get; set; }
        public string FileExtension { get; set; }
        public long Length { get; set; }
        public DateTime LastWriteTime { get; set; }
    }

    public partial class FileData
    {
        public string FileName { get; set; }
        public byte[] Contents { get; set; }
    }
}
