using DecisionsFramework.Design.Properties;
using NorbeTix.UI.Core.FormDesignerModel;

namespace Welnotec.Designers.Forms
{
    /// <summary>
    /// A container that may replace the property provider the designer shows for one of its
    /// children (e.g. to add the child's Left and Top on a canvas).
    /// </summary>
    public interface ISilverFormContainerEx : ISilverFormContainer
    {
        IContextProvider OverrideContextProvider(ISilverFormComponent child, IContextProvider original);
    }

    /// <summary>
    /// A component whose validation display can be refreshed when other components change.
    /// </summary>
    public interface ISilverFormComponentEx : ISilverFormComponent
    {
        void RefreshValidation();
    }
}
