/*
 * Enum with two values; Folder is declared first, so it is the zero default.
 */
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework;
using NorbeTix;
using DecisionsFramework.Data.ORMapper;
using Welnotec.Core;

namespace Welnotec.Controls.General.Browser
{

    public enum FolderBroserSelectionMode
    {
        Folder,
        Element
    }
}
