/*
 * Exposes the designer settings object through a single read-only property.
 */
using DecisionsFramework.Design;
using DecisionsFramework.ServiceLayer;

namespace NorbeTix.UI.LocalServices
{
    public interface IDesignerSettingsService
    {
        DesignerSettings DesignerSettings { get; }
    }
}
