/*
 * A single rule step split into anchor, verb, and value parts, each with display text, selected
 * and specified flags, and a click handler that takes the clicked view; it also supports an
 * override value and asks for context menus through an event.
 */
using System;
using System.ComponentModel;
using System.Windows;
using DecisionsFramework.Design.Flow.Service;

namespace Welnotec.Designers.Rules.Models
{
    public interface IRuleStep : IRuleItem, INotifyPropertyChanged
    {
        bool IsSelected { get; set; }

        RuleStepDisplayData DisplayData { get; }

        void Update(RuleStepDisplayData displayData);

        String AnchorInfo { get; }

        String VerbInfo { get; }

        String ValueInfo { get; }

        Boolean IsAnchorSelected { get; }

        Boolean IsVerbSelected { get; }

        Boolean IsValueSelected { get; }

        Boolean IsAnchorSpecified { get; }

        Boolean IsVerbSpecified { get; }

        Boolean HasValueInfo { get; }

        void AnchorClicked(UIElement view);

        void VerbClicked(UIElement view);

        void ValueClicked(UIElement view, bool force = false);

        void OverrideClicked(UIElement view);

        /// <summary>
        /// Subscribers receive an Action&lt;UIElement&gt; callback rather than the element itself.
        /// </summary>
        event Action<Action<UIElement>> ShouldShowContextMenu;

        Boolean HasOverrideValueInfo { get; }

        Boolean CanOverrideValueInfo { get; }

        String OverrideValueInfo { get; }
    }
}
