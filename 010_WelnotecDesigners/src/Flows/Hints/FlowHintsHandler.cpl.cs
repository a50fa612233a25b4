/*
 * Links the flow designer to the hint system. It asks the hints service for hints matching the
 * designer's flow session and routes each hint to the handler for its data type. It holds the
 * designer only until that designer raises Disposing; after that, every call reports no result.
 */
namespace Welnotec.Designers.Flows.Hints;

using System;

using DecisionsFramework.Design.Hints;
using DecisionsFramework.Design.Hints.Shared;
using DecisionsFramework.Design.Hints.Flow;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.ContextData;

using NorbeTix.UI;
using NorbeTix.UI.Core;
using NorbeTix.UI.LocalServices;


public class FlowHintsHandler : IHintsHandler
{
	private FlowDesigner designer;

	public FlowHintsHandler(FlowDesigner designer)
	{
		if (designer == null) throw new ArgumentNullException("designer");
		this.designer = designer;
		this.designer.Disposing += OnDesignerDisposing;
	}

	void OnDesignerDisposing(FlowDesigner designer)
	{
		// Disposing from any other designer is ignored; clearing the field makes GetHints return
		// null and ShowHint return false from then on.
		if (this.designer == designer)
		{
			this.designer.Disposing -= OnDesignerDisposing;
			this.designer = null;
		}
	}

	#region IHintsHandler implementation

	public HintsSearchResult GetHints()
	{
		if (designer == null) return null;

		var service = new DecisionsFramework.Design.Hints.HintsServiceClient();

		// The context goes out as a pair named "context" whose value carries only the designer's
		// flow session id.
		var result = service.GetHints(
			SilverServices.Context,
			new DataPair
			{
				Name = "context",
				OutputValue = new FlowHintContext
				{
					FlowSessionId = designer.FlowSessionId,
				},
			}
		);

		return result;
	}

	public bool ShowHint(AbstractHintData hint)
	{
		if (designer == null) return false;

		if (hint is FlowStepCenterHintData) return FlowStepCenterHintHandler.Handle(designer, (FlowStepCenterHintData)hint);
		if (hint is FlowStepPathsHintData) return FlowStepPathsHintHandler.Handle(designer, (FlowStepPathsHintData)hint);
		if (hint is FlowStepValidationHintData) return FlowStepValidationHintHandler.Handle(designer, (FlowStepValidationHintData)hint);
		if (hint is FlowStepActionButtonHintData) return FlowStepActionButtonHintHandler.Handle(designer, (FlowStepActionButtonHintData)hint);
		if (hint is DebugHintData) return DebugHintHandler.Handle(designer, (DebugHintData)hint);

		// Hint types not matched above fall through to the designer's shared hint handling.
		return designer.ShowSharedHint(hint);
	}

	#endregion
}
