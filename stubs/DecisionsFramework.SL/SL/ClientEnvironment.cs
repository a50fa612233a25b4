// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the client's local storage
// (as the framework sees it) and the information about the system the client runs on.
namespace DecisionsFramework.SL
{
    /// <summary>Storage on the client machine.</summary>
    public partial interface ILocalStorage
    {
    }

    /// <summary>A file in the client's isolated storage.</summary>
    public partial class IsolatedFileInfo
    {
    }

    public partial class SystemInformation
    {
    }
}
