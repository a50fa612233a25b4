/*
 * Holds a named, ordered list of sidebar items and reports GroupName changes through
 * INotifyPropertyChanged. The constructor copies the given items, skipping nulls, into an
 * observable collection that views can watch for later additions and removals. Handlers are stored
 * in one delegate field updated with a compare-and-swap loop, and ChangeProperty raises events
 * only when a value actually changes.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;

namespace Welnotec.Designers.Common.Sidebar
{
    public sealed class SidebarGroup : INotifyPropertyChanged
    {
        // -- Data --
        public ObservableCollection<SidebarItem> Items { get; private set; }
        private string groupName = string.Empty;

        public SidebarGroup( IEnumerable<SidebarItem> items )
        {
            // Items is created even when items is null, so the collection is never null and a null
            // sequence yields an empty group.
            Items = new ObservableCollection<SidebarItem>();
            if ( items != null )
            {
                foreach ( SidebarItem item in items )
                {
                    if ( item != null )
                        Items.Add( item );
                }
            }
        }

        public string GroupName
        {
            get
            {
                // A null assigned through the setter reads back as an empty string.
                return (groupName ?? string.Empty);
            }
            set
            {
                this.ChangeProperty( ref groupName, value, "GroupName" );
            }
        }

        private PropertyChangedEventHandler propertyChangedHandler;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler handler = propertyChangedHandler;
                PropertyChangedEventHandler trackedHandler;
                // Retries when another thread swapped the field between the read and the exchange:
                // CompareExchange returns the current value, and the loop ends only once that
                // equals the delegate the combination was built from.
                do
                {
                    trackedHandler = handler;
                    PropertyChangedEventHandler combinedHandler = (PropertyChangedEventHandler)Delegate.Combine( trackedHandler, value );
                    handler = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>( ref propertyChangedHandler, combinedHandler, trackedHandler );
                } while ( handler != trackedHandler );
            }
            remove
            {
                PropertyChangedEventHandler handler = propertyChangedHandler;
                PropertyChangedEventHandler trackedHandler;
                do
                {
                    trackedHandler = handler;
                    PropertyChangedEventHandler combinedHandler = (PropertyChangedEventHandler)Delegate.Remove( trackedHandler, value );
                    handler = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>( ref propertyChangedHandler, combinedHandler, trackedHandler );
                } while ( handler != trackedHandler );
            }
        }

        private bool ChangeProperty<T>( ref T property, T value, params string[] propertyNames )
        {
            // object.Equals handles nulls on either side; setting the same value returns false and
            // raises nothing.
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
    }
}
