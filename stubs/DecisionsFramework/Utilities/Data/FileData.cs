// Stand-in for the outside framework's in-memory file (DecisionsFramework.Utilities.Data.FileData).
namespace DecisionsFramework.Utilities.Data
{
    public class FileData
    {
        public FileData(string fileName, byte[] contents)
        {
            FileName = fileName;
            Contents = contents;
        }

        public string FileName { get; set; }
        public byte[] Contents { get; set; }
    }
}
