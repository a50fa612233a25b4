using System;

namespace Welnotec.Components
{
    /// <summary>
    /// Members after String count up by one, so CustomRegex is 6; inserting a member renumbers later
    /// ones.
    /// </summary>
    public enum TextType
    {
        String = 0,
        Integer,
        Decimal,
        Money,
        Email,
        SSN,
        CustomRegex
    }

}
