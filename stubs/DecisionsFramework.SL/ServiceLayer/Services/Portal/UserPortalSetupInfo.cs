// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): what the portal knows of the
// signed-in user at start-up.
using DecisionsFramework.ServiceLayer.Services.Accounts;

namespace DecisionsFramework.ServiceLayer.Services.Portal
{
    public partial class UserPortalSetupInfo
    {
        public Account UserAccount { get; set; }

        /// <summary>The settings the designers are shown with.</summary>
        public DecisionsFramework.Design.DesignerSettings DesignerSettings { get; set; }
    }
}
