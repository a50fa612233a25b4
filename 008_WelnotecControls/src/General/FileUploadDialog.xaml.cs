/*
 * Declares only the FileUploaded delegate, a void handler signature taking a sender and
 * FileUploadedEventArgs.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Decisions.Security;
using NorbeTix;
using NorbeTix.Controls;
using NorbeTix.Controls.General;
using DecisionsFramework;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.ViewModel.General;
using DecisionsFramework.ServiceLayer.Utilities;
using Welnotec.Core;
using Welnotec.Core.Results.Client;
using Welnotec.Util;

namespace Welnotec.Controls.General
{
    /// <summary>
    /// Handlers for an event of this type must return void and accept these two parameters.
    /// </summary>
    public delegate void FileUploaded(object sender, FileUploadedEventArgs e);
}
