// Stand-in for the outside framework's zip entry description (DecisionsFramework.Data.DataTypes.FileInfoData).
namespace DecisionsFramework.Data.DataTypes
{
    /// <summary>One zip entry as seen while unzipping: its path inside the zip, with '/' separators.</summary>
    public class FileInfoData
    {
        public FileInfoData(string fileName, long length)
        {
            FileName = fileName;
            Length = length;
        }

        public string FileName { get; private set; }
        public long Length { get; private set; }
    }
}
