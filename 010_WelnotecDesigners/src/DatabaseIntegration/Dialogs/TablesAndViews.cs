/*
 * Choice between listing database tables or database views.
 */
#pragma warning disable 279

namespace Welnotec.Designers.DatabaseIntegration.Dialogs
{
    public enum TablesAndViews
    {
        Tables,
        Views
    }
}
