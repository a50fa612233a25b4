/*
 * Gives a form button one outcome, LOOP_BACK_PATH, which PossibleOutcomeNames lists, and a
 * LoopBack method that selects that path on the provided runtime form surface.
 */
using System.Windows;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Utilities;

namespace Welnotec.Components
{
    public abstract class BaseLoopBackButton<T> : ContentBase<T>, ISilverFormOutcomePathProvider where T : FrameworkElement, new()
    {
        public const string LOOP_BACK_PATH = "Loop Back to Form";
        public string[] PossibleOutcomeNames { get { return new[] { LOOP_BACK_PATH }; } }

        public BaseLoopBackButton(Size size)
            : base(size)
        {
        }

        public void LoopBack()
        {
            // Outside runtime, or when no surface is provided, LoopBack does nothing, so
            // design-time clicks select no path.
            if (EnvironmentState != SilverEnvironmentState.Runtime)
                return;

            ISilverRuntimeFormSurface surface = this.GetProvidedStuff<ISilverRuntimeFormSurface>();

            if (surface == null)
                return;

            surface.SelectPath(LOOP_BACK_PATH, true);
        }
    }
}
