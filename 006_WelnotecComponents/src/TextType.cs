using System;
using DecisionsFramework.Design.UITypes;
using DecisionsFramework.Design.FlowData.AppSettings;

namespace Welnotec.Components
{
    /// <summary>
    /// Members after General count up by one, so Custom is 6; inserting a member renumbers later
    /// ones.
    /// </summary>
    public enum TextType
    {
        General = 0,
        Number,
        Decimal,
        Currency,
        EmailAddress,
        SSN,
        Custom
    }

}
