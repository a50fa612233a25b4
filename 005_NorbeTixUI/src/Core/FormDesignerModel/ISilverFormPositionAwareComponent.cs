/*
 * A component that is told its position within the form.
 */
namespace NorbeTix.UI.Core.FormDesignerModel
{
	public interface ISilverFormPositionAwareComponent
	{
		void SetPosition(SilverFormComponentPosition position);
	}
}
