/*
 * Base for sidebar entries: each has a display name that raises PropertyChanged when it changes,
 * and supplies its content through GetView. Event handlers are kept in a single delegate field
 * updated by a compare-and-swap loop, so concurrent subscriptions are not lost. Disposal follows
 * the usual pattern, where Dispose runs Dispose(true) and the finalizer runs Dispose(false), with
 * subclasses overriding Dispose(bool) to release their views.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Threading;

namespace Welnotec.Designers.Common.Sidebar
{
    public abstract class SidebarItem : INotifyPropertyChanged, IDisposable
    {
        private string name;

        protected SidebarItem(string name)
        {
            this.name = name;
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                // Raises PropertyChanged for Name only when the new name differs, which
                // SidebarItemView relies on to refresh its header.
                this.ChangeProperty( ref name, value, "Name" );
            }
        }

        private PropertyChangedEventHandler propertyChangedHandler;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler handler = propertyChangedHandler;
                PropertyChangedEventHandler trackedHandler;
                do
                {
                    trackedHandler = handler;
                    PropertyChangedEventHandler combinedHandler = (PropertyChangedEventHandler) Delegate.Combine( trackedHandler, value );
                    handler = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref propertyChangedHandler, combinedHandler, trackedHandler);
                } while (handler != trackedHandler);
            }
            remove
            {
                PropertyChangedEventHandler handler = propertyChangedHandler;
                PropertyChangedEventHandler trackedHandler;
                do
                {
                    trackedHandler = handler;
                    PropertyChangedEventHandler combinedHandler = (PropertyChangedEventHandler) Delegate.Remove( trackedHandler, value );
                    handler = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref propertyChangedHandler, combinedHandler, trackedHandler );
                } while (handler != trackedHandler);
            }
        }

        public abstract FrameworkElement GetView();

        private bool ChangeProperty<T>( ref T property, T value, params string[] propertyNames )
        {
            if ( object.Equals( property, value ) )
                return false;
            property = value;
            if ( propertyNames != null && propertyNames.Length > 0 && propertyChangedHandler != null )
            {
                foreach ( string propertyName in propertyNames )
                    propertyChangedHandler( this, new PropertyChangedEventArgs( propertyName ) );
            }
            return true;
        }

        #region IDisposable
        public void Dispose()
        {
            Dispose( true );
            // Skips the finalizer after explicit disposal, so subclass cleanup is not repeated by
            // it.
            GC.SuppressFinalize( this );
        }

        ~SidebarItem()
        {
            Dispose( false );
        }

        /// <summary>
        /// isDisposing is false when called from the finalizer; overrides release managed objects
        /// only when it is true, as SidebarMessages and SidebarPropertyEditor do.
        /// </summary>
        protected virtual void Dispose( bool isDisposing )
        {
        }
        #endregion
    }
}
