using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DecisionsFramework.ServiceLayer;
using System.ServiceModel;
using System.ServiceModel.Channels;
using NorbeTix.UI;
using DecisionsFramework.SL;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Utilities;
using Welnotec.Core;
using NorbeTix.UI.Controls;
using DecisionsFramework.Utilities.Messaging;
using NorbeTix.UI.Contexts;

namespace Welnotec.Components
{
    public partial class HorizontalFolderTimelineSilverPart : SilverPart
    {
    }
}
