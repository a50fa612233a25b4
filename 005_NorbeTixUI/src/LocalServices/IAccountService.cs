using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.LocalServices;
using DecisionsFramework.ServiceLayer.Services.Accounts;

namespace NorbeTix.UI.LocalServices
{
    /// <summary>
    /// Exposes the signed-in account to client code.
    /// </summary>
    public interface IAccountService
    {
        Account Account { get; }
        /// <summary>
        /// Answers for the current account only.
        /// </summary>
        bool CanViewFolder(string folderId);
        /// <summary>
        /// Prepares the session's actions for the current account (called once at startup).
        /// </summary>
        void SetupSessionActionsType();
    }
}
