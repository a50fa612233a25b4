// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): a folder of the portal.
namespace DecisionsFramework.ServiceLayer.Services.Folder
{
    public class Folder
    {
        public string EntityName { get; set; }
        public string FullPath { get; set; }
    }
}
