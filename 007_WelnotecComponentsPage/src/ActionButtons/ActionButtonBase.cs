/*
 * Makes a ConfigurableButton into an abstract action button. Every click goes to the subclass's
 * ExecuteAction. Configure picks the button style from a "linkType" entry. Outside design mode,
 * Initialize then calls CacheAction so subclasses can prepare their action ahead of time.
 */
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using NorbeTix.UI.Core;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Contexts;
using NorbeTix.UI;

using DecisionsFramework.Design;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;

using Welnotec.Controls;
using DecisionsFramework.ServiceLayer.Services.Image;
using Welnotec.Components.Page.Components;

namespace Welnotec.Components.Page.ActionButtons
{
    public abstract class ActionButtonBase : ConfigurableButton, IConfigurableComponent
    {

        /// <summary>
        /// Runs the action when the button is clicked.
        /// </summary>
        protected abstract void ExecuteAction();

        /// <summary>
        /// Base constructor.
        /// </summary>
        public ActionButtonBase()
        {
        }

        #region Events

        /// <summary>
        /// Sealed, so a subclass cannot skip ExecuteAction by overriding the click handler; sender
        /// and event args are not passed on.
        /// </summary>
        public sealed override void OnConfigurableButtonClicked(object sender, RoutedEventArgs e)
        {
            this.ExecuteAction();
        }

        #endregion
        #region IConfigurableComponent Members

        /// <summary>
        /// Without a "linkType" key nothing changes; a null data dictionary makes ContainsKey
        /// throw.
        /// </summary>
        public virtual void Configure(ISilverContext context, Dictionary<string, object> data)
        {
            if (data.ContainsKey("linkType"))
            {
                // The direct cast throws InvalidCastException if the stored value is not a string.
                string type = (string)data["linkType"];
                // "image" maps to Image and "link" to Link; any other string, such as "button",
                // falls through to PrimaryActionButton.
                this.SelectedButtonType = type == "image" ? ButtonType.Image : type == "link" ? ButtonType.Link : ButtonType.PrimaryActionButton;

                // SecondaryActionButton is never chosen above, so only the primary action button
                // gets its height set to exactly 30.
                if (this.SelectedButtonType == ButtonType.PrimaryActionButton || this.SelectedButtonType == ButtonType.SecondaryActionButton)
                {
                    this.RequestedHeight = 30;
                }
            }
        }

        #endregion

        public override void Initialize()
        {
            base.Initialize();
            // Runs after base.Initialize, which wires the click handler, and is skipped in the
            // designer just as click handling is.
            if (!IsInDesignMode) CacheAction();
        }

        protected virtual void CacheAction()
        {
        }
    }
}
