/*
 * Counterpart of the table wrapper for views, with no operation switches. It keeps the
 * DatabaseViewDefinition it was built from. GetViewDefinition passes that object, or a new one, to
 * InitDefinition and returns it.
 */
using DecisionsFramework.ServiceLayer.Services.DatabaseIntegration;

namespace Welnotec.Designers.DatabaseIntegration.Component
{
    public class SilverViewDefinition : SilverBaseTableDefinition
    {
        /// <summary>
        /// Private members
        /// </summary>
        DatabaseViewDefinition viewDefinition;

        public SilverViewDefinition()
        {
        }

        public SilverViewDefinition( DatabaseViewDefinition view )
            : base(view)
        {
            this.viewDefinition = view;
        }

        internal DatabaseViewDefinition GetViewDefinition()
        {
            if (viewDefinition == null) viewDefinition = new DatabaseViewDefinition();
            this.InitDefinition( viewDefinition );
            return viewDefinition;
        }
    }
}
