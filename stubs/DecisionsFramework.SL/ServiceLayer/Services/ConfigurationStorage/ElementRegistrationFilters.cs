// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): filters sent to the
// configuration storage service to select element registrations (the server applies them).
namespace DecisionsFramework.ServiceLayer.Services.ConfigurationStorage
{
    public abstract class BaseElementRegistrationFilter
    {
    }

    /// <summary>Selects registrations whose element type is one of Attributes.</summary>
    public class ElementTypeFilter : BaseElementRegistrationFilter
    {
        public ElementType[] Attributes { get; set; }
    }

    /// <summary>Selects registrations that every filter of FilterList selects.</summary>
    public class IntersectFilter : BaseElementRegistrationFilter
    {
        public BaseElementRegistrationFilter[] FilterList { get; set; }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.ConfigurationStorage
{
    /// <summary>Selects registrations of the named sub-element type.</summary>
    public class SubElementTypeFilter : BaseElementRegistrationFilter
    {
        public string SubElementType { get; set; }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.ConfigurationStorage
{
    using DecisionsFramework.Design.Flow.Mapping;

    /// <summary>Selects registrations that any filter of FilterList selects.</summary>
    public class UnionFilter : BaseElementRegistrationFilter
    {
        public BaseElementRegistrationFilter[] FilterList { get; set; }
    }

    /// <summary>Selects registrations with Count outcomes (and, if asked, at least one output on one).</summary>
    public class OutcomesCountFilter : BaseElementRegistrationFilter
    {
        public int Count { get; set; }
        public bool TestForAtLeastOneData { get; set; }
    }

    public enum OutcomesMatch
    {
        AllOutcomes
    }

    /// <summary>A kind of output data a registration's outcomes must give.</summary>
    public class ElementDataQueryDefinition
    {
        public DecisionsType DataType { get; set; }
        public bool AllowCompatibleType { get; set; }
        public bool IsArray { get; set; }
    }

    /// <summary>Selects registrations whose outcomes (as MatchType says) give data matching the queries.</summary>
    public class OutputDataTypeFilter : BaseElementRegistrationFilter
    {
        public OutcomesMatch MatchType { get; set; }
        public ElementDataQueryDefinition[] Queries { get; set; }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.ConfigurationStorage
{
    /// <summary>Sent by the server when a property of an element being edited in a context changes.</summary>
    public class ElementContextInfoEvent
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
    public class ElementContextInfo
    {
        public CreateElementBasedOn BasedOn { get; set; }
        public string TemplateId { get; set; }
    }
}
