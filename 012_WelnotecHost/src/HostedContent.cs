/*
 * A content control that adds nothing to ContentControl.
 */
using NorbeTix.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Welnotec.Host
{
    public class HostedContent : ContentControl
    {
        public HostedContent() : base()
        {
        }
    }
}
