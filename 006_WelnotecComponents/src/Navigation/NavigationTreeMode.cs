using System.ComponentModel;

namespace Welnotec.Components.Navigation
{
    /// <summary>
    /// Description attributes hold display text; Button is implicitly 1.
    /// </summary>
    public enum NavigationTreeMode
    {
        [Description("On Node Click")]
        NodeClick = 0,
        [Description("Show Navigate Button")]
        Button
    }
}
