using System;

namespace Welnotec.Editors.Controls
{
    /// <summary>
    /// The element chosen in an ElementRegistrationSelector: its registration id and name, both
    /// null when the choice was cleared.
    /// </summary>
    public class ElementSelectedArgs : EventArgs
    {
        public string ElementRegistrationId { get; set; }

        public string ElementName { get; set; }
    }
}
