using System;

namespace CSVModifier.HelperClass
{
    /// <summary>
    /// Member order fixes the implicit values, String 0 through Date 4, so reordering changes
    /// stored or compared numbers.
    /// </summary>
    public enum ValidationType
    {
        String,
        Boolean,
        Real,
        Integer,
        Date
    }
}
