using System;
using System.ComponentModel;
using DecisionsFramework.ServiceLayer.Utilities;

namespace NorbeTix.UI.Workers
{
    /// <summary>
    /// Represents the contract of a single work item inside the Silverlight.
    /// </summary>
    public interface IWorkItem
    {
        /// <summary>
        /// OnCompleted runs after DoWork and receives its result or error.
        /// </summary>
        Action DoWork { get; }
        Action<RunWorkerCompletedEventArgs> OnCompleted { get; }
    }
}
