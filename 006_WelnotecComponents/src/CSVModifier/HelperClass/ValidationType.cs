using System;

namespace CSVModifier.HelperClass
{
    /// <summary>
    /// Member order fixes the implicit values, String 0 through DateTime 4, so reordering changes
    /// stored or compared numbers.
    /// </summary>
    public enum ValidationType
    {
        String,
        Boolean,
        Float,
        Integer,
        DateTime
    }
}
