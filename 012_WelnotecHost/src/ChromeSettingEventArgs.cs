/*
 * Event data for a chrome setting change: a flag that says whether a setting exists, and the
 * setting itself.
 */
using System;
using Welnotec.Core;

namespace Welnotec.Host
{
    public class ChromeSettingEventArgs : EventArgs
    {
        public ChromeSettingEventArgs()
        {
        }

        public ChromeSettingEventArgs(bool hasSetting, ChromeSetting chromeSetting)
        {
            this.HasSetting = hasSetting;
            this.ChromeSetting = chromeSetting;
        }

        public bool HasSetting { get; set; }
        public ChromeSetting ChromeSetting { get; set; }
    }
}
