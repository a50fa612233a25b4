// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the client of the server's ThemeService.
// The theme editor of part 010 only creates it; no operation of it is called.
using DecisionsFramework.SL;

namespace DecisionsFramework.ServiceLayer.Services.Theme
{
    public partial interface IThemeServiceContract
    {
    }

    public partial class ThemeServiceClient : ServiceClientBase<IThemeServiceContract>
    {
    }
}
