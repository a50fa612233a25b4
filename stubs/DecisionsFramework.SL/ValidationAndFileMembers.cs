// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): members the form components of part
// 006 call on validation issues, files and editor data attributes.
using System.IO;

namespace DecisionsFramework
{
    public partial class ValidationIssue
    {
        /// <summary>An issue about the value of the named property.</summary>
        public ValidationIssue(object source, string reason, BreakLevel breakLevel, string property)
            : this(source, reason, null, breakLevel, property)
        {
        }
    }
}

namespace DecisionsFramework.Data.DataTypes
{
    public partial class FileData
    {
        private string fileType;

        public FileData()
        {
        }

        public FileData(string fileName, byte[] contents)
        {
            FileName = fileName;
            Contents = contents;
        }

        /// <summary>Number of bytes in Contents.</summary>
        public int Length
        {
            get { return Contents == null ? 0 : Contents.Length; }
        }

        /// <summary>The file's kind as its extension without the dot ("csv"); by default taken from FileName.</summary>
        public string FileType
        {
            get { return fileType ?? (string.IsNullOrEmpty(FileName) ? string.Empty : Path.GetExtension(FileName).TrimStart('.')); }
            set { fileType = value; }
        }
    }
}

namespace DecisionsFramework.Design.Properties
{
    public abstract partial class PropertyEditorDataProviderAttribute
    {
        protected PropertyEditorDataProviderAttribute(string editorClassName, string editorName)
            : base(editorClassName, editorName)
        {
        }
    }
}
