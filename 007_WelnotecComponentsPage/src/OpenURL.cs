/*
 * A configurable button that opens its configured absolute URL in a new browser window when
 * clicked; Configure can turn it into an image button showing a shared image.
 */
using System;
using NorbeTix.UI;
using NorbeTix.UI.Core;
using DecisionsFramework.Design.Flow.CoreSteps.ServiceEntry;
using System.Windows;
using DecisionsFramework.Design.Properties;
using System.Windows.Browser;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using Welnotec.Components.Page.Components;
using DecisionsFramework;
using NorbeTix.UI.Contexts;
using System.Collections.Generic;
using DecisionsFramework.ServiceLayer.Services.Image;

namespace Welnotec.Components.Page
{
    public class OpenURL : ConfigurableButton, IConfigurableComponent
    {
        private string url;

        [WritableValue]
        [DecisionsFramework.Design.Properties.RequiredProperty("URL can not be null")]
        [PropertyClassification(0, "URL", new string[] { "URL Settings" })]
        public string Url
        {
            get { return url; }
            set 
            { 
                url = value;
                OnPropertyChanged("Url");
            }
        }

        public OpenURL()
        {
            // Default caption and plain-button style until Configure or the designer change them.
            this.Text = "Open URL";
            this.SelectedButtonType = ButtonType.Button;
        }

        public override void OnConfigurableButtonClicked(object sender, RoutedEventArgs e)
        {
            // A relative or malformed Url makes the Uri constructor throw UriFormatException.
            if (Url == null)
                throw new Exception("Url cannot be null");
            var uri = new Uri(Url, UriKind.Absolute);
            // If pop-ups are allowed, an 800 by 600 window is opened with the given chrome
            // settings; otherwise a plain "_blank" navigation is used.
            if (HtmlPage.IsPopupWindowAllowed)
            {
                HtmlPage.Window.Navigate(uri, "_blank", "directories=no,menubar=no,resizable=yes,scrollbars=yes,status=no,titlebar=no,toolbar=yes,width=800,height=600");

            }
            else
            {
                HtmlPage.Window.Navigate(uri, "_blank");
            }

        }

        public void Configure(ISilverContext context, Dictionary<string, object> data)
        {
            // Only this key is read; its presence switches the button to an image, and a value
            // that is not a string makes the cast throw InvalidCastException.
            if (data.ContainsKey("sharedImageId"))
            {
                this.SelectedButtonType = ButtonType.Image;
                this.Image = new DecisionsFramework.ServiceLayer.Services.Image.ImageInfo
                {
                    ImageType = ImageInfoType.Shared,
                    ImageId = (string)data["sharedImageId"]
                };
            }
        }

    }
}
