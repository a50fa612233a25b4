/*
 * Serializable reference to an action by category and name, displayed as a single label.
 */
using System;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;

namespace Welnotec.Components.Page
{
    [Writable]
    public sealed class DefaultActionButtonInfo
    {
        [WritableValue]
        public string Category { get; set; }
        [WritableValue]
        public string Name { get; set; }

        /// <summary>
        /// Category "Docs", Name "Add" gives "Docs.Add"; a blank name shows "{No Action Selected}".
        /// </summary>
        public override string ToString()
        {
            return
                (string.IsNullOrWhiteSpace(Category) ? string.Empty : string.Format("{0}.", Category)) +
                 (string.IsNullOrWhiteSpace(Name) ? "{No Action Selected}" : Name);
        }
    }
}
