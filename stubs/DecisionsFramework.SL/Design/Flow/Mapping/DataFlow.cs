// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): what a component of a form
// produces (data on its outcomes) and consumes, and the data a form takes as custom input.
namespace DecisionsFramework.Design.Flow.Mapping
{
    /// <summary>Gives data on its outcomes.</summary>
    public partial interface IDataProducer
    {
        OutcomeScenarioData[] OutcomeScenarios { get; }
    }

    /// <summary>Takes data.</summary>
    public partial interface IDataConsumer
    {
    }

    /// <summary>A piece of data a form takes as custom input.</summary>
    public partial class FormInputDataDescription
    {
    }
}
