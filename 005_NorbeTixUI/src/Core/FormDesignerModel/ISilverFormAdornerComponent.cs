/*
 * A form component that shows and hides its own adorners on a given layer, with a
 * WhenChildSelected flag.
 */
using NorbeTix.UI.Adorners;

namespace NorbeTix.UI.Core.FormDesignerModel
{
	public interface ISilverFormAdornerComponent : ISilverFormComponent
	{
		bool WhenChildSelected
		{
			get;
		}

		void ShowAdorners(IAdornerLayer layer);

		void HideAdorners(IAdornerLayer layer);
	}
}
