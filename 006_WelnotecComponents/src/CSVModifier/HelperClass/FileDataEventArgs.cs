using System;
using DecisionsFramework.Data.DataTypes;

namespace CSVModifier.HelperClass
{
    /// <summary>
    /// Carries the file that the CSV editor loaded by itself to the form component holding it.
    /// </summary>
    public class FileDataEventArgs : EventArgs
    {
        public FileData FileData { get; set; }
    }
}
