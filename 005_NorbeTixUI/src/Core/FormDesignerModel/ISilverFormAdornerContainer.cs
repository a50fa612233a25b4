/*
 * A form container that shows and hides adorners for a given child on a layer, with a read-only
 * FirstLevelOnly flag.
 */
using NorbeTix.UI.Adorners;

namespace NorbeTix.UI.Core.FormDesignerModel
{
	public interface ISilverFormAdornerContainer : ISilverFormContainer
	{
		bool FirstLevelOnly
		{
			get;
		}

		void ShowAdorners(IAdornerLayer layer, ISilverFormComponent child);

		void HideAdorners(IAdornerLayer layer, ISilverFormComponent child);
	}
}
