namespace NorbeTix.UI.Core
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;
    using NorbeTix.UI.Contexts;

    /// <summary>
    /// Event arguments that carry the ContextBuilder for a context popup.
    /// </summary>
    public class ContextPopupArgs : EventArgs
    {
        /// <summary>
        /// Set only through the constructor, so the builder cannot be swapped after the event is
        /// raised.
        /// </summary>
        public ContextBuilder ContextBuilder { get; private set; }

        public ContextPopupArgs(ContextBuilder builder) :
            base()
        {
            ContextBuilder = builder;
        }
    }
}
