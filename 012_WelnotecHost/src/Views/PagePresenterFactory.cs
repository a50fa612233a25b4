/*
 * Presents a view page in a ContentControl: web page data opens in a browser popup, and a
 * Silverlight portal page becomes a PreviewSurface whose Initialize runs on a background worker.
 * The public overloads fill in defaults and all lead to the last internal overload. When a newly
 * created worker completes, it is closed and can announce the page on the front-end notification
 * bus. A crash shows an error popup.
 */
using System;
using System.Collections.Generic;
using DecisionsFramework;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.Utilities;
using Welnotec.Designers.Forms;
using NorbeTix.UI;
using NorbeTix.UI.Actions;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Workers;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Workers;
using Welnotec.Host.LocalServices;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Browser;
using DecisionsFramework.SL;

namespace Welnotec.Host.Views
{
    /// <summary>
    /// Factory class which can display a web page view or a
    /// silverlight portal page.
    /// </summary>
    public static class PagePresenterFactory
    {
        public static void PresentPage(ContentControl holder, string folderId, SilverlightPortalPage data, params DataPair[] parameters)
        {
            // Defaults to sending the page-presented notification.
            PresentPage(holder, folderId, data, true, parameters);
        }

        public static void PresentPage(ContentControl holder, string folderId, SilverlightPortalPage data, bool sendNotification, params DataPair[] parameters)
        {
            // Cached folder data for the page's configuration becomes the backgroundOperation
            // flag, so the worker window is not shown when the data is already cached.
            bool hasFolderData = CachingService.Instance.IsFolderDataCached(data.ConfigurationStorageID);
            PresentPage(holder, folderId, data, hasFolderData, sendNotification, parameters);
        }

        public static void PresentPage(ContentControl holder, string folderId, ViewPageData data, params DataPair[] parameters)
        {
            // Plain view page data is never treated as a background operation and always notifies.
            PresentPage(holder, folderId, data, false, true, parameters);
        }

        internal static void PresentPage(ContentControl holder, string folderId, ViewPageData data, bool backgroundOperation, bool sendNotification, params DataPair[] pageParameters)
        {
            PresentPage(holder, folderId, data, backgroundOperation, sendNotification, null, pageParameters);
        }

        internal static void PresentPage(ContentControl holder, string folderId, ViewPageData data, bool backgroundOperation, bool sendNotification, BackgroundWorker worker = null, params DataPair[] pageParameters)
        {
            string registrationId = null;
            Action<IBackgroundWorker> action = null;
            if (data is WebPageViewData)
            {
                WebPageViewData webPageData = (WebPageViewData)data;
                string urlString = null;

                // A relative URL replaces the file name of the hosting package's path, keeping its
                // scheme, host and directory.
                if (webPageData.RelativeToWebHost)
                {
                    Uri hostUri = new Uri(Application.Current.Host.Source.AbsoluteUri);
                    UriBuilder uriB = new UriBuilder(Application.Current.Host.Source.AbsoluteUri);
                    uriB.Path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(hostUri.AbsolutePath), webPageData.Url);
                    urlString = uriB.Uri.ToString();
                }
                else
                {
                    urlString = webPageData.Url;
                }

                if (!String.IsNullOrEmpty(urlString))
                {
                    if (HtmlPage.IsPopupWindowAllowed)
                        HtmlPage.PopupWindow(new Uri(urlString), "_blank", null);
                    else
                        MessageDialog.Show(String.Format("Could not show popup window for '{0}'.", urlString), MessageDialogIcon.Error);
                }
                else
                    MessageDialog.Show("Could not build url for web page view data.", MessageDialogIcon.Error);

                // Web pages end here and never reach the worker.
                return;
            }
            else if (data is SilverlightPortalPage)
            {
                Dictionary<string, object> dataPairs = new Dictionary<string, object>();

                registrationId = ((SilverlightPortalPage)data).ConfigurationStorageID;

                // These four keys are set before the caller's parameters, so a parameter with the
                // same name is skipped; among duplicate parameter names the first one wins.
                dataPairs["folderId"] = folderId;
                dataPairs["registrationId"] = registrationId;
                dataPairs["registrationTimeStamp"] = ((SilverlightPortalPage)data).TimeStamp;
                dataPairs["PageName"] = data.ViewPageName;

                // Add page parameters passed in, without replacing the entries above
                if (pageParameters != null)
                {
                    foreach (DataPair d in pageParameters)
                    {
                        if (!dataPairs.ContainsKey(d.Name))
                            dataPairs[d.Name] = d.OutputValue;
                    }
                }
				
                PreviewSurface surface = new PreviewSurface("page", dataPairs as IDictionary<string, object>);
                holder.Content = surface;
                // Only portal pages set an action; any other ViewPageData type leaves it null and
                // nothing further happens.
                action = surface.Initialize;
            }

            // Present page to Page place holder
            if (action != null)
            {
                // The Completed handler that closes the worker and sends the notification is
                // attached only to a worker created here; a worker passed in by the caller gets
                // only the Crashed handler below.
                if (worker == null)
                {
                    worker = new BackgroundWorker();
                    worker.CanCloseWhenCrashed = true;
                    worker.Completed += (s, a) =>
                    {
                        worker.Dispatcher.BeginInvoke(new Action(worker.Close));

                        // Send page shown message to anyone who is listening.
                        if (sendNotification)
                        {
                            NotificationsHelper.Instance.SendNotification(NavigateToFolder.FrontendNotificationBus, new PagePresentedMessage()
                                { PageName = data.ViewPageName });
                        }
                    };
                }
                // Attached to every worker. For foreground operations it closes the worker unless
                // AutoClose is set, and the error popup is shown in both cases.
                worker.Crashed += (s, a) =>
                {
                    if (!backgroundOperation)
                    {
                        worker.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (!worker.AutoClose)
                                worker.Close();
                        }));
                    }
                    SilverErrorPopup.ShowException("Error", string.Format("Exception while initializing {0}", data.ViewPageName), a.Exception);
                };

                // Background operations start without showing the worker window.
                if (!backgroundOperation)
                {
                    worker.Show();
                }

                worker.Start(action);
            }
        }
    }
}
