/*
 * Declares a storable record of a report's id, name and snapshot flag. It also provides a static
 * helper that loads, saves and removes settings by id through the local settings service. Only
 * Save guards its call: it logs the exception and returns false. Load and Clear let any failure
 * reach the caller.
 */
using System;
using System.Windows;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using NorbeTix.UI.LocalServices;

namespace Welnotec.Components.Page.ReportViewer
{
    [Writable]
    public class ReportSettingsInfo
    {
        [WritableValue]
        public string ReportId { get; set; }
        [WritableValue]
        public string ReportName { get; set; }
        [WritableValue]
        public bool IsSnapshot { get; set; }
    }


    public static class ViewerSettings {

        static DecisionsFramework.Log log = new DecisionsFramework.Log("ViewerSettings");
        public static T Load<T>(string id)
        {
            return NorbeTix.UI.LocalServices.LocalServicesHelper.LocalSettingsService.LoadSettings<T>(id);
        }

        public static bool Save(string id, object settings) {
            bool result = false;
            try
            {
                NorbeTix.UI.LocalServices.LocalServicesHelper.LocalSettingsService.SaveSettings(id, settings);
                // Reached only if SaveSettings returned without throwing, so true means the save
                // call completed.
                result = true;
            } catch(Exception ex) {
                log.LogError(typeof(ViewerSettings), ex);
            }
            return result;
        }

        public static void Clear(string id)
        {
            NorbeTix.UI.LocalServices.LocalServicesHelper.LocalSettingsService.RemoveSettings(id);
        }
    }
}
