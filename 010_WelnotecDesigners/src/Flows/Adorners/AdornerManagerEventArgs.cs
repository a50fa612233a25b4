/*
 * Event data carrying a string id for the next manager and the GlobalPoint where a selection
 * happened; both values are set once in the constructor and are read-only from outside.
 */
namespace Welnotec.Designers.Flows.Adorners
{
    using Welnotec.Controls;
    using System;
    using System.Windows;
    using NorbeTix.UI;

    public sealed class AdornerManagerEventArgs : EventArgs
    {
        public string NextManagerId { get; private set; }
        public GlobalPoint SelectionPoint { get; private set; }

        public AdornerManagerEventArgs(string nextManagerId, GlobalPoint selectionPoint)
        {
            this.NextManagerId = nextManagerId;
            this.SelectionPoint = selectionPoint;
        }
    }
}
