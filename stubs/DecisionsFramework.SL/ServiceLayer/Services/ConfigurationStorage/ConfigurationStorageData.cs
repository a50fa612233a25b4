// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): data of the configuration
// storage: the filters sent to select element registrations (the server applies them), the event and
// data of elements being created in an editing context, and how searches walk folders.
namespace DecisionsFramework.ServiceLayer.Services.ConfigurationStorage
{
    public abstract partial class BaseElementRegistrationFilter
    {
    }

    /// <summary>Selects registrations whose element type is one of Attributes.</summary>
    public partial class ElementTypeFilter : BaseElementRegistrationFilter
    {
        public ElementType[] Attributes { get; set; }
    }

    /// <summary>Selects registrations that every filter of FilterList selects.</summary>
    public partial class IntersectFilter : BaseElementRegistrationFilter
    {
        public BaseElementRegistrationFilter[] FilterList { get; set; }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.ConfigurationStorage
{
    /// <summary>Selects registrations of the named sub-element type.</summary>
    public partial class SubElementTypeFilter : BaseElementRegistrationFilter
    {
        public string SubElementType { get; set; }
    }

    /// <summary>Selects registrations whose element has the behaviour of the named type.</summary>
    public partial class ElementBehaviorTypeFilter : BaseElementRegistrationFilter
    {
        public string BehaviorTypeName { get; set; }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.ConfigurationStorage
{
    using DecisionsFramework.Design.Flow.Mapping;

    /// <summary>Selects registrations that any filter of FilterList selects.</summary>
    public partial class UnionFilter : BaseElementRegistrationFilter
    {
        public BaseElementRegistrationFilter[] FilterList { get; set; }
    }

    /// <summary>Selects registrations with Count outcomes (and, if asked, at least one output on one).</summary>
    public partial class OutcomesCountFilter : BaseElementRegistrationFilter
    {
        public int Count { get; set; }
        public bool TestForAtLeastOneData { get; set; }
    }

    public enum OutcomesMatch
    {
        AllOutcomes
    }

    /// <summary>A kind of output data a registration's outcomes must give.</summary>
    public partial class ElementDataQueryDefinition
    {
        public DecisionsType DataType { get; set; }
        public bool AllowCompatibleType { get; set; }
        public bool IsArray { get; set; }
    }

    /// <summary>Selects registrations whose outcomes (as MatchType says) give data matching the queries.</summary>
    public partial class OutputDataTypeFilter : BaseElementRegistrationFilter
    {
        public OutcomesMatch MatchType { get; set; }
        public ElementDataQueryDefinition[] Queries { get; set; }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.ConfigurationStorage
{
    /// <summary>Sent by the server when a property of an element being edited in a context changes.</summary>
    public partial class ElementContextInfoEvent
    {
        public string ContextId { get; set; }
        public string ChangedPropertyName { get; set; }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.ConfigurationStorage
{
    /// <summary>What a new element is created from.</summary>
    public enum CreateElementBasedOn
    {
        Template
    }

    /// <summary>The settings of an element being created in an editing context on the server.</summary>
    public partial class ElementContextInfo
    {
        public CreateElementBasedOn BasedOn { get; set; }
        public string TemplateId { get; set; }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.ConfigurationStorage
{
    /// <summary>How a search goes through the folders below the one it starts in.</summary>
    public enum FolderSearchType
    {
        Down,
        HierarchicalAsNestedTypes,
        Current
    }
}
