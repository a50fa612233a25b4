/*
 * Rule item for an action, with change notification and a selection flag.
 */
using System.ComponentModel;

namespace Welnotec.Designers.Rules.Models
{
    public interface IRuleAction : IRuleItem, INotifyPropertyChanged
    {
        bool IsSelected { get; set; }
    }
}
