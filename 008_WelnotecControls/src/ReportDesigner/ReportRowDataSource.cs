/*
 * Turns report rows into a typed list for a data grid and keeps that list in step with the
 * original row collection. The constructor builds the list with
 * ReportRowUtils.GenerateTypedReportSource. If the row collection implements
 * INotifyCollectionChanged, it also subscribes to that collection's changes. Adds, replaces,
 * removes and resets on the rows are then replayed onto the list, until Source is set to null,
 * which stops the subscription.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using NorbeTix.UI.Controls.DataGrid;
using DecisionsFramework.Design.Report.Service.Comunication;

namespace Welnotec.Controls.ReportDesigner
{


    internal class ReportRowDataSource
    {
        private IList source;
        private bool isInlineEdit;
        private IEnumerable<ReportRow> originalSource;

        public ReportRowDataSource(ReportColumnInfo[] columns, IEnumerable<ReportRow> rows, bool isInlineEditing)
        {
            this.isInlineEdit = isInlineEditing;
            this.originalSource = rows;
            // If the generated source is not an IList, the as-cast leaves Source null, and change
            // notifications are then ignored.
            this.source = ReportRowUtils.GenerateTypedReportSource(columns, this.originalSource, isInlineEdit) as IList;

            SubscribeToCollectionEvents(originalSource as INotifyCollectionChanged);
        }

        internal IList Source
        {
            get
            {
                return this.source;
            }
            set
            {
                if (source != value)
                {
                    source = value;

                    // If assigning a null source, need to unsubscribe to report rows events.
                    if (source == null && originalSource != null)
                        UnsubscribeFromCollectionEvents(originalSource as INotifyCollectionChanged);
                }
            }
        }

        internal bool IsInlineEdit
        {
            get
            {
                return isInlineEdit;
            }
            set
            {
                if (isInlineEdit != value)
                {
                    isInlineEdit = value;

                    // The flag is pushed to the list only when it implements ISilverDataSource.
                    // Otherwise only the local field changes.
                    if (Source is ISilverDataSource)
                        ((ISilverDataSource)Source).InlineEdit = isInlineEdit;
                }
            }
        }

        private void SubscribeToCollectionEvents(INotifyCollectionChanged collection)
        {
            if (collection != null)
                collection.CollectionChanged += OnDataGridCollectionChanged;
        }

        private void UnsubscribeFromCollectionEvents(INotifyCollectionChanged collection)
        {
            if (collection != null)
                collection.CollectionChanged -= OnDataGridCollectionChanged;
        }

        private void OnDataGridCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Source == null)
                return;

            // For example, adding two rows at index 3 inserts them at indexes 3 and 4 of Source,
            // in the order given by NewItems.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                int startIndex = e.NewStartingIndex;
                foreach (object newItem in e.NewItems)
                {
                    ReportRowUtils.Insert(Source, startIndex, newItem);
                    startIndex++;
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Replace)
            {
                // Only the first replaced item is applied, at NewStartingIndex.
                ReportRowUtils.Update(Source, e.NewStartingIndex, e.NewItems[0]);
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // One entry is removed, at OldStartingIndex. Move actions match none of these
                // branches and leave Source unchanged.
                Source.RemoveAt(e.OldStartingIndex);
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                Source.Clear();
            }
        }
    }
}
