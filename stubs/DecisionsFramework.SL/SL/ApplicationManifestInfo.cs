// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the manifest packaged with
// an application (read with XmlSerializer), naming the theme bundled with it.
namespace DecisionsFramework.SL
{
    public partial class ApplicationManifestInfo
    {
        public ApplicationManifestTheme Theme { get; set; }
    }

    public partial class ApplicationManifestTheme
    {
        public string Name { get; set; }
    }
}
