using System;
using System.Collections.Generic;
using System.Linq;
using DecisionsFramework;
using DecisionsFramework.Utilities.Messaging;

namespace Welnotec.Designers.Common.Validation
{
    /// <summary>
    /// One change to the shown validation issues: an issue of a source to add, or one to delete.
    /// </summary>
    public sealed class ValidationWatcherMessage
    {
        public ValidationWatcherMessage(ValidationWatcherMessageType type, IValidationWatcherSource source, ValidationIssue issue)
        {
            Type = type;
            Source = source;
            Issue = issue;
        }

        public ValidationWatcherMessageType Type { get; private set; }
        public IValidationWatcherSource Source { get; private set; }
        public ValidationIssue Issue { get; private set; }
    }

    /// <summary>
    /// Follows the validation issues of the designer's sources (components, steps) and reports each
    /// change as Delete/Add messages on its own notification bus, which a MessageList listens to.
    /// </summary>
    public sealed class ValidationWatcher : IDisposable
    {
        private readonly List<IValidationWatcherSource> sources = new List<IValidationWatcherSource>();
        private readonly Dictionary<IValidationWatcherSource, ValidationIssue[]> shown = new Dictionary<IValidationWatcherSource, ValidationIssue[]>();
        private readonly string notificationBusId = "validation.watcher." + Guid.NewGuid().ToString("N");

        public string NotificationBusId
        {
            get { return notificationBusId; }
        }

        public void AddSource(IValidationWatcherSource source)
        {
            if (source == null || sources.Contains(source)) return;
            sources.Add(source);
            source.ValidationIssuesChanged += Publish;
            Publish(source);
        }

        public void RemoveSource(IValidationWatcherSource source)
        {
            if (source == null || !sources.Remove(source)) return;
            source.ValidationIssuesChanged -= Publish;
            ValidationIssue[] old;
            if (shown.TryGetValue(source, out old))
            {
                shown.Remove(source);
                foreach (ValidationIssue issue in old)
                    Send(ValidationWatcherMessageType.Delete, source, issue);
            }
        }

        public void RemoveSources(Func<IValidationWatcherSource, bool> predicate)
        {
            foreach (IValidationWatcherSource source in sources.Where(predicate).ToArray())
                RemoveSource(source);
        }

        public void Clear()
        {
            foreach (IValidationWatcherSource source in sources.ToArray())
                RemoveSource(source);
        }

        /// <summary>Reads the issues of every source again.</summary>
        public void RefreshValidation()
        {
            foreach (IValidationWatcherSource source in sources.ToArray())
                Publish(source);
        }

        /// <summary>
        /// Replaces what is shown for the source: its former issues are deleted, its current ones
        /// added.
        /// </summary>
        private void Publish(IValidationWatcherSource source)
        {
            ValidationIssue[] old;
            if (shown.TryGetValue(source, out old))
                foreach (ValidationIssue issue in old)
                    Send(ValidationWatcherMessageType.Delete, source, issue);

            ValidationIssue[] current = source.ValidationIssues ?? new ValidationIssue[0];
            shown[source] = current;
            foreach (ValidationIssue issue in current)
                Send(ValidationWatcherMessageType.Add, source, issue);
        }

        private void Send(ValidationWatcherMessageType type, IValidationWatcherSource source, ValidationIssue issue)
        {
            NotificationBusRepository.GetBus(notificationBusId).Send(new ValidationWatcherMessage(type, source, issue));
        }

        public void Dispose()
        {
            Clear();
        }
    }
}
