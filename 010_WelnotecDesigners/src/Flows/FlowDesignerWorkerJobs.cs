/*
 * Wraps a delegate and its arguments as a background work item for the flow designer, carrying a
 * label and the ids of the flow steps it concerns. Arguments are fixed when the object is built,
 * and a worker later calls Run(worker). That call first shows Label as the worker's message and
 * then invokes the delegate within the same call. A null delegate turns Run into a no-op, so the
 * item still reports its label.
 */
namespace Welnotec.Designers.Flows;

using System;

using NorbeTix.UI.Workers;

public partial interface IFlowDesignerSlave : IBackgroundWorkItem
{
	string Label { get; }
	/// <summary>
	/// Ids of the flow steps the job relates to; the shorter constructors of the typed classes
	/// supply an empty array rather than null.
	/// </summary>
	string[] FlowStepIds { get; }
}

sealed class FlowDesignerSimpleSlave : IFlowDesignerSlave
{
	private Action action;

	/// <summary>
	/// Because flowStepIds is params, omitting it yields an empty array; only an explicit null
	/// leaves FlowStepIds null.
	/// </summary>
	public FlowDesignerSimpleSlave(string label, Action action, params string[] flowStepIds)
	{
		this.action = action;
		this.Label = label;
		this.FlowStepIds = flowStepIds;
	}

	public void Run()
	{
		if (action != null) action();
	}

	public string Label { get; private set; }
	public string[] FlowStepIds { get; private set; }

	#region IBackgroundWorkItem implementation

	public void Run(IBackgroundWorker worker)
	{
		worker.ShowMessage(Label);
		this.Run();
	}

	#endregion
}

sealed class FlowDesignerTypedSlave<T> : IFlowDesignerSlave
{
	Action<T> action;
	/// <summary>
	/// Captured at construction; the action receives this stored value, not one read when the job
	/// runs.
	/// </summary>
	T parameter;

	public FlowDesignerTypedSlave(string label, Action<T> action, T parameter)
		: this(label, action, parameter, new string[0])
	{
	}

	public FlowDesignerTypedSlave(string label, Action<T> action, T parameter, params string[] flowStepIds)
	{
		this.action = action;
		this.parameter = parameter;
		this.Label = label;
		this.FlowStepIds = flowStepIds;
	}

	public void Run()
	{
		if (action != null) action(parameter);
	}

	public string Label { get; private set; }
	public string[] FlowStepIds { get; private set; }

	#region IBackgroundWorkItem implementation

	public void Run(IBackgroundWorker worker)
	{
		worker.ShowMessage(Label);
		this.Run();
	}

	#endregion
}

sealed class FlowDesignerTypedSlave<T1, T2> : IFlowDesignerSlave
{
	Action<T1, T2> action;
	T1 parameter1;
	T2 parameter2;

	public FlowDesignerTypedSlave(string label, Action<T1, T2> action, T1 parameter1, T2 parameter2)
		: this(label, action, parameter1, parameter2, new string[0])
	{
	}

	/// <summary>
	/// Unlike the single-argument class, flowStepIds is a plain array here, so callers either pass
	/// one or use the shorter constructor to get an empty one.
	/// </summary>
	public FlowDesignerTypedSlave(string label, Action<T1, T2> action, T1 parameter1, T2 parameter2, string[] flowStepIds)
	{
		this.action = action;
		this.parameter1 = parameter1;
		this.parameter2 = parameter2;
		this.Label = label;
		this.FlowStepIds = flowStepIds;
	}

	public void Run()
	{
		if (action != null) action(parameter1, parameter2);
	}

	public string Label { get; private set; }
	public string[] FlowStepIds { get; private set; }

	#region IBackgroundWorkItem implementation

	public void Run(IBackgroundWorker worker)
	{
		worker.ShowMessage(Label);
		this.Run();
	}

	#endregion
}

sealed class FlowDesignerTypedSlave<T1, T2, T3> : IFlowDesignerSlave
{
	Action<T1, T2, T3> action;
	T1 parameter1;
	T2 parameter2;
	T3 parameter3;

	public FlowDesignerTypedSlave(string label, Action<T1, T2, T3> action, T1 parameter1, T2 parameter2, T3 parameter3)
		: this(label, action, parameter1, parameter2, parameter3, new string[0])
	{
	}

	public FlowDesignerTypedSlave(string label, Action<T1, T2, T3> action, T1 parameter1, T2 parameter2, T3 parameter3, string[] flowStepIds)
	{
		this.action = action;
		this.parameter1 = parameter1;
		this.parameter2 = parameter2;
		this.parameter3 = parameter3;
		this.Label = label;
		this.FlowStepIds = flowStepIds;
	}

	public void Run()
	{
		if (action != null) action(parameter1, parameter2, parameter3);
	}

	public string Label { get; private set; }
	public string[] FlowStepIds { get; private set; }

	#region IBackgroundWorkItem implementation

	public void Run(IBackgroundWorker worker)
	{
		worker.ShowMessage(Label);
		this.Run();
	}

	#endregion
}

sealed class FlowDesignerDelegatedSlave : IFlowDesignerSlave
{
	/// <summary>
	/// Multicast event holding the constructor's callbacks; Run fires them in the order they were
	/// passed.
	/// </summary>
	internal event Action Execute;

	public FlowDesignerDelegatedSlave(string label, string[] flowStepIds, params Action[] callbacks)
	{
		this.Label = label;
		this.FlowStepIds = flowStepIds;
		// A null entry adds nothing to Execute, while a null callbacks array makes this loop
		// throw.
		foreach (Action action in callbacks)
		{ this.Execute += action; }
	}

	public void Run()
	{
		// If one callback throws, the callbacks added after it do not run.
		if (Execute != null) Execute();
	}

	public string Label { get; private set; }
	public string[] FlowStepIds { get; private set; }

	#region IBackgroundWorkItem implementation

	public void Run(IBackgroundWorker worker)
	{
		worker.ShowMessage(Label);
		this.Run();
	}

	#endregion
}
