/*
 * Holds the chosen import option as a plain settable string.
 */
namespace Welnotec.Host.Actions.UI
{
    public class ImportEntitiesModel
    {
        public string ImportOptions
        {
            get;
            set;
        }
    }
}
