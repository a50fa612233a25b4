using System.ComponentModel;

namespace Welnotec.Components.Navigation
{
    /// <summary>
    /// Description attributes hold display text; OnClick is implicitly 1.
    /// </summary>
    public enum NavigationTreeMode
    {
        [Description("On Node Click")]
        OnSelect = 0,
        [Description("Show Navigate Button")]
        OnClick
    }
}
