/*
 * Event data naming a chosen report by id and display name; both are plain settable strings with
 * no checks, so either may be null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DecisionsFramework.ServiceLayer.Services.ContextData;

namespace Welnotec.Components.Page.ReportViewer.Controls
{
    public class ReportSelectedEventArgs : EventArgs
    {
        public string ReportId
        {
            get;
            set;
        }
        public string ReportName
        {
            get;
            set;
        }
    }
}
