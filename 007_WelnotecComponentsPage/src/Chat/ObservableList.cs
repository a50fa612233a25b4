/*
 * An ObservableCollection with bulk and comparer-ordered insertion; every item goes in through
 * Insert or Add, so each raises its own change notification. The two comparers order participants
 * by Name and documents by Title using string.CompareTo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using DecisionsFramework.ServiceLayer.Services.Chat;

namespace Welnotec.Components.Page.Chat
{
    public class ObservableList<T> : ObservableCollection<T>
    {
        private readonly IComparer<T> comparer;

        public ObservableList()
		{
		}

        public ObservableList(IComparer<T> comparer)
        {
            this.comparer = comparer;
        }

        /// <summary>
        /// Inserting the reversed items at index 0 keeps input order: prepending [a,b] to [x]
        /// inserts b then a, giving [a,b,x].
        /// </summary>
        public void PrependRange(IEnumerable<T> items)
        {
            foreach(T item in items.Reverse<T>())
            {
                this.Insert(0, item);
            }
        }

        /// <summary>
        /// Items are appended in reverse of input order: [a,b,c] is added as c, b, a.
        /// </summary>
        public void AddRange(IEnumerable<T> items)
        {
            AddReversedRange(items.Reverse<T>());
        }

        private void AddReversedRange(IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                this.Add(item);
            }
        }

        public void SetItemsAndSort(IEnumerable<T> items)
        {
            if (this.Count > 0)
            {
                this.ClearItems();
            }

            // The list ends in descending comparer order; with the parameterless constructor the
            // comparer is null and LINQ uses the default comparer.
            IOrderedEnumerable<T> sortedItems = items.OrderByDescending(x => x, this.comparer);

            AddReversedRange(sortedItems);
        }

        /// <summary>
        /// Inserts before the first element that compares below the item, keeping descending order
        /// and placing it after equal ones: adding b to [c,b,a] stops at a and gives [c,b,b,a]. The
        /// comparer must be set unless the list is empty.
        /// </summary>
        public void AddSorted(T item)
        {
            for(int i = 0; i < Count; i++)
            {
                if (this.comparer.Compare(this[i], item) < 0)
                {
                    this.Insert(i, item);
                    return;
                }
            }

            //item must be last one
            this.Add(item);
        }
    }

    public class ChatParticipantComparer : IComparer<ChatParticipant>
    {
        public int Compare(ChatParticipant x, ChatParticipant y)
        {
            return x.Name.CompareTo(y.Name);
        }
    }
    
    public class PostedDocumentComparer : IComparer<PostedDocument>
    {
        public int Compare(PostedDocument x, PostedDocument y)
        {
            return x.Title.CompareTo(y.Title);
        }
    }
}
