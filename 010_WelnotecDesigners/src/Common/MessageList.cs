/*
 * Mirrors a validation watcher's bus as list rows. Setting NotificationBusId subscribes to
 * ValidationWatcherMessage on that bus, delivered on the UI thread. Add messages append an Entry,
 * and any other message removes the matching Entry. The ListBox shows each row through
 * Entry.ToString, and selecting a row raises ValidationSourceSelected with its source. The
 * listener id is kept so that a new bus id or Dispose can detach from the bus it was added to.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using DecisionsFramework;
using DecisionsFramework.Utilities.Messaging;
using Welnotec.Designers.Common.Validation;

namespace Welnotec.Designers.Common
{
    /// <summary>
    /// The designer's list of validation messages. It listens on the bus of a ValidationWatcher
    /// (NotificationBusId) and shows one line per issue; picking a line names its source.
    /// </summary>
    public sealed class MessageList : ListBox, IDisposable
    {
        /// <summary>
        /// StopListening looks up the bus by this field, so it must still hold the old id when the
        /// listener is removed.
        /// </summary>
        private string notificationBusId;
        private string listenerId;

        public event Action<IValidationWatcherSource> ValidationSourceSelected;

        public MessageList()
        {
            SelectionChanged += OnSelectionChanged;
        }

        public string NotificationBusId
        {
            get { return notificationBusId; }
            set
            {
                // This must run before the assignment below; otherwise StopListening would remove
                // the old listener id from the new bus.
                StopListening();
                // Rows from the old bus are dropped. A null or empty id leaves the list empty and
                // unsubscribed.
                Items.Clear();
                notificationBusId = value;
                if (!string.IsNullOrEmpty(notificationBusId))
                    listenerId = NotificationBusRepository.GetBus(notificationBusId)
                        .AddListener<ValidationWatcherMessage>(OnMessage, MessageThreadOption.UIThread);
            }
        }

        private void OnMessage(ValidationWatcherMessage message)
        {
            if (message.Type == ValidationWatcherMessageType.Add)
            {
                Items.Add(new Entry(message.Source, message.Issue));
                return;
            }
            // Only the first row whose source and issue match under == is removed, so two
            // identical Add messages need two Delete messages. A delete that matches no row is
            // ignored.
            Entry entry = Items.OfType<Entry>().FirstOrDefault(e => e.Source == message.Source && e.Issue == message.Issue);
            if (entry != null)
                Items.Remove(entry);
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is null after a deselect or after Items.Clear, so no event is raised
            // then.
            Entry entry = SelectedItem as Entry;
            if (entry != null && ValidationSourceSelected != null)
                ValidationSourceSelected(entry.Source);
        }

        private void StopListening()
        {
            if (listenerId != null)
                NotificationBusRepository.GetBus(notificationBusId).RemoveListener(listenerId);
            listenerId = null;
        }

        public void Dispose()
        {
            StopListening();
        }

        /// <summary>One shown issue, e.g. "Form1: Name is required".</summary>
        private sealed class Entry
        {
            public Entry(IValidationWatcherSource source, ValidationIssue issue)
            {
                Source = source;
                Issue = issue;
            }

            public IValidationWatcherSource Source { get; private set; }
            public ValidationIssue Issue { get; private set; }

            public override string ToString()
            {
                return string.IsNullOrEmpty(Source.Label) ? Issue.Reason : string.Format("{0}: {1}", Source.Label, Issue.Reason);
            }
        }
    }
}
