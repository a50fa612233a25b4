using System;
using NorbeTix.UI.Workers;

namespace Welnotec.Designers.Forms
{
    /// <summary>
    /// A designer job that runs an action with one argument captured when the job is queued; the
    /// worker shows the label (and the description, when there is one) while it runs.
    /// </summary>
    internal sealed class SimpleWorkItem<T> : IBackgroundWorkItem
    {
        private readonly string label;
        private readonly string description;
        private readonly Action<IBackgroundWorker, T> action;
        private readonly T parameter;

        public SimpleWorkItem(string label, Action<IBackgroundWorker, T> action, string description, T parameter)
        {
            if (action == null)
                throw new ArgumentNullException("action");
            this.label = label;
            this.action = action;
            this.description = description;
            this.parameter = parameter;
        }

        public void Run(IBackgroundWorker worker)
        {
            worker.ShowMessage(label);
            if (!string.IsNullOrEmpty(description))
                worker.ShowMessage(description);
            action(worker, parameter);
        }
    }
}
