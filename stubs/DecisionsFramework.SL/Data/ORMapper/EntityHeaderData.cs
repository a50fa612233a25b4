// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the header of a stored
// entity as the folder services return it (data only, the members the client parts read).
using System;

namespace DecisionsFramework.Data.ORMapper
{
    public class EntityHeaderData
    {
        public string Id { get; set; }
        public string EntityName { get; set; }
        public string EntityDescription { get; set; }
        /// <summary>Full name of the entity's type.</summary>
        public string TypeName { get; set; }
        public string ExtensionTypeName { get; set; }
        public string FolderID { get; set; }
        /// <summary>Private entities are hidden from pickers that hide them.</summary>
        public bool Hidden { get; set; }
        /// <summary>The type's name without its namespace, for display.</summary>
        public string ShortTypeName { get; set; }
        public string State { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedOnDate { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime ModifiedDate { get; set; }
    }
}
