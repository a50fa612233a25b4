using NorbeTix.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Context;

namespace Welnotec.Host
{
    /// <summary>
    /// Plain content holder; adds nothing to ContentControl.
    /// </summary>
    public class HostedContent : ContentControl
    {
        public HostedContent() : base()
        {
        }
    }
}
