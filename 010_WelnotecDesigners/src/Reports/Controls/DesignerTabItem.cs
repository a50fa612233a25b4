using System;
using Welnotec.Designers.Reports.Components;
using Welnotec.Designers.Reports.Core;
using System.Windows;
using System.Windows.Controls;

#if !SILVERLIGHT && !WELNOTEC_LIB
#endif

namespace Welnotec.Designers.Reports.Controls
{
    /// <summary>
    /// The Tab Item used by the ReportDesigner
    /// Implements ISilverReportComponent
    /// </summary>
    public class DesignerTabItem : TabItem, ISilverReportComponent, IRemoteContextIDProvider
    {
        public DesignerTabItem()
        {
            VerticalContentAlignment = VerticalAlignment = VerticalAlignment.Top;
            HorizontalAlignment = HorizontalAlignment.Left;
        }


        public string Label { get { return Convert.ToString( this.Header ); } }
        public UIElement View { get { return this; } }


        string remoteContextID;
        public string RemoteContextID { get { return remoteContextID; } set { remoteContextID = value; } }
    }
}
