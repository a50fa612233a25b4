/*
 * Shows a guided hint next to one part of the flow designer: a step, its connection paths, its
 * validation marker, its actions button, or the designer's show button. Each handler looks up that
 * element through the designer and passes it with the hint data to the local hint service. It
 * returns true only when the hint was shown and false when the target is missing.
 */
namespace Welnotec.Designers.Flows.Hints;


using DecisionsFramework.Design.Hints;
using DecisionsFramework.Design.Hints.Flow;
using DecisionsFramework.Design.Hints.Shared;

using NorbeTix.UI.LocalServices;

using Welnotec.Designers.Flows.Adorners;

internal static class FlowStepCenterHintHandler
{
	internal static bool Handle(FlowDesigner designer, FlowStepCenterHintData data)
	{
		var step = designer.GetFlowStepById(data.FlowStepId);
		if (step != null)
		{
			LocalServicesHelper.HintService.ShowHint(step, data);
			return true;
		}
		return false;
	}
}

internal static class FlowStepPathsHintHandler
{
	internal static bool Handle(FlowDesigner designer, FlowStepPathsHintData data)
	{
		var step = designer.GetFlowStepById(data.FlowStepId);
		if (step != null)
		{
			// The step must become the adorned component so that its ConnectAdorner becomes
			// current; if no anchor results, the step stays adorned and false is returned.
			designer.SetAdornedComponent(step.FlowStepId);
			var connectAdorner = designer.GetCurrentAdorner() as ConnectAdorner;
			if (connectAdorner != null)
			{
				var anchor = connectAdorner.ForcePathsVisibility();
				if (anchor != null)
				{
					LocalServicesHelper.HintService.ShowHint(anchor, data, connectAdorner.UnforcePathsVisibility);
					return true;
				}
			}
		}
		return false;
	}
}

internal static class FlowStepValidationHintHandler
{
	internal static bool Handle(FlowDesigner designer, FlowStepValidationHintData data)
	{
		var warning = designer.GetValidationAdorner(data.FlowStepId);
		// A warning marker that exists but is not visible gets no hint.
		if (warning != null && warning.Visibility == System.Windows.Visibility.Visible)
		{
			LocalServicesHelper.HintService.ShowHint(warning, data);
			return true;
		}
		return false;
	}
}

internal static class FlowStepActionButtonHintHandler
{
	internal static bool Handle(FlowDesigner designer, FlowStepActionButtonHintData data)
	{
		var step = designer.GetFlowStepById(data.FlowStepId);
		if (step != null)
		{
			var button = step.ForceActionsButton();
			// UnforceActionsButton is handed to the hint service along with the forced button, so
			// the forced state can be undone from there.
			LocalServicesHelper.HintService.ShowHint(button, data, step.UnforceActionsButton);
			return true;
		}
		return false;
	}
}

internal static class DebugHintHandler
{
	internal static bool Handle(FlowDesigner designer, DebugHintData data)
	{
		if (designer.ShowDesignerButton != null)
		{
			LocalServicesHelper.HintService.ShowHint(designer.ShowDesignerButton, data);
			return true;
		}
		return false;
	}
}
