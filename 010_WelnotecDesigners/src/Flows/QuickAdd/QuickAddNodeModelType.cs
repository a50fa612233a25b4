namespace Welnotec.Designers.Flows.QuickAdd
{
    public enum QuickAddNodeModelType
    {
        /// <summary>
        /// Top node that groups the other node model types.
        /// </summary>
        Root,
        /// <summary>
        /// Represent all flows that has a start-trigger as a root node, so it will run outside current flow
        /// (from User clients) .
        /// </summary>
        Registrations,
        /// <summary>
        /// Represent all flows start-triggers that start another flow and synchronously wait for the output.
        /// </summary>
        Integrations,
        /// <summary>
        /// Represent user's page management integrations.
        /// </summary>
        MyIntegrations,
    }
}
