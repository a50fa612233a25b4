using System.Collections.Generic;

namespace CSVModifier.HelperClass
{
    /// <summary>
    /// The CSV editor's checks: the rule of each validated column, and the number of columns
    /// expected (0 for no limit).
    /// </summary>
    public class ValidationDescription
    {
        public List<ColumnValidator> Validators { get; set; }

        public int ColumnsExpected { get; set; }
    }
}
