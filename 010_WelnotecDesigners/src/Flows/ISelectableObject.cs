/*
 * A designer object that can be selected, exposing its view, selection state, adorner manager
 * factory and context builder, and able to show its own context menu.
 */
using System;
using System.Windows;
using NorbeTix.UI.Core;
using Welnotec.Designers.Flows.Adorners;

namespace Welnotec.Designers.Flows
{
    public interface ISelectableObject
    {
        UIElement View { get; }

        Boolean Selected { get; set; }
        
        IAdornerManagerFactory AdornerManagerFactory { get; }
        
        ContextBuilder ContextBuilder { get; }

        void ShowContextMenu();
    }
}
