/*
 * Base for Previous buttons: GoToPrevious selects GO_BACK_PATH on the provided runtime form
 * surface, but only at runtime and only when such a surface is found.
 */
using System.Windows;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Utilities;

namespace Welnotec.Components
{
    public abstract class BasePreviousButton<T> : ContentBase<T>, ISilverFormOutcomePathProvider where T : FrameworkElement, new()
    {
        public const string GO_BACK_PATH = "GO_TO_PRIOR_STEP";
        /// <summary>
        /// Empty here; SilverPreviousButton overrides it to return GO_BACK_PATH, while
        /// SilverImagePreviousButton keeps this empty list.
        /// </summary>
        public virtual string[] PossibleOutcomeNames
        {
            get
            {
                return new string[0];
            }
        }

        public BasePreviousButton(Size size)
            : base(size)
        {
        }

        public void GoToPrevious()
        {
            if (EnvironmentState != SilverEnvironmentState.Runtime)
                return;

            ISilverRuntimeFormSurface surface = this.GetProvidedStuff<ISilverRuntimeFormSurface>();

            if (surface == null)
                return;

            surface.SelectPath(GO_BACK_PATH, true);
        }
    }
}
