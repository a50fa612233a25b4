using DecisionsFramework.ServiceLayer.Actions;
using Xunit;

// Mono 6.8 at times crashes (SIGSEGV) when test classes load this part's types on parallel threads.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Welnotec.Components.Page.Tests
{
    public class ActionButtonOverrideTests
    {
        /// <summary>
        /// A folder action's button: the action's own type unless its override is on; then the
        /// default (Primary) makes a primary button and Secondary one with image and label.
        /// </summary>
        [Fact]
        public void OverrideTypePicksTheButtonTheActionsBarMakes()
        {
            var action = new ActionHeader { Name = "Edit", DisplayType = ActionDisplayType.Image };
            var @override = new ActionButtonOverride();
            var wrapper = new BaseActionTypeWrapper(action, @override);

            Assert.Equal(ActionDisplayType.Image, wrapper.DisplayType);
            @override.OverrideDisplayInfo = true;
            Assert.Equal(ActionDisplayType.Primary, wrapper.DisplayType);
            @override.OverridedType = ActionButtonOverrideType.Secondary;
            Assert.Equal(ActionDisplayType.ImageAndLabel, wrapper.DisplayType);
            @override.OverridedType = ActionButtonOverrideType.KeepOriginal;
            Assert.Equal(ActionDisplayType.Image, wrapper.DisplayType);
        }
    }
}
