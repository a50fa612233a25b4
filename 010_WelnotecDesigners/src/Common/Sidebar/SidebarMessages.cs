/*
 * Presents a message list under the name MESSAGES, created once in the constructor and returned by
 * every GetView call. When a callback is given, selecting a validation source in the list forwards
 * it to that callback.
 */
using System;
using System.Windows;
using Welnotec.Designers.Common.Validation;

namespace Welnotec.Designers.Common.Sidebar
{
    public sealed class SidebarMessages : SidebarItem, IMessageListProvider
    {
        private MessageList list = null;
        private Action<IValidationWatcherSource> callback = null;

        public SidebarMessages( Action<IValidationWatcherSource> callback )
            : base( "MESSAGES" )
        {
            list = new MessageList();
            list.Margin = new Thickness( 5 );
            this.callback = callback;
            // Without a callback the list event is never subscribed.
            if ( this.callback != null )
                list.ValidationSourceSelected += OnValidationSourceSelected;
        }

        private void OnValidationSourceSelected( IValidationWatcherSource source )
        {
            if ( callback != null )
                callback( source );
        }

        public override FrameworkElement GetView()
        {
            return list;
        }

        public MessageList List
        {
            get
            {
                return list;
            }
        }

        protected override void Dispose( bool isDisposing )
        {
            base.Dispose( isDisposing );
            // The list is disposed only on explicit disposal, not from the finalizer.
            if ( isDisposing )
                list.Dispose();
        }
    }
}
