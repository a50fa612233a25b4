/*
 * Contract for one step of the flow quick-add sequence: it receives the shared context, supplies a
 * view and button labels, reports validity and whether it can be cancelled, and signals navigation
 * through events.
 */
using System;
using NorbeTix.UI.Core;
using System.Windows;
using NorbeTix.UI.Contexts;

namespace Welnotec.Designers.Flows.QuickAdd
{
    public interface IQuickAddStep
    {
        void Initialize (FlowQuickAddContext context);
        string[] NextStepButtons { get; }
        bool IsValid { get; }
        void Submit(string button,UIElement view);
        event Action<IQuickAddStep> MoveNext;
        event Action MoveBack;
        event Action Completed;
        UIElement CreateUI ();
        void CameBack ();
        void Cancel ();
        bool CanCancel { get; }
    }
}
