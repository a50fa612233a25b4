using System.Windows;
using System.Windows.Controls;
using DecisionsFramework;
using NorbeTix;
using DecisionsFramework.Data.ORMapper;
using Welnotec.Core;
using Welnotec.Core.Util;
using Welnotec.Util;

namespace Welnotec.Controls.General.Browser
{
    using Welnotec.Core.Security;

    /// <summary>
    /// Chooses whether the browser selects a folder or an element inside a folder.
    /// </summary>
    public enum FolderBroserSelectionMode
    {
        Folder,
        Element
    }
}
