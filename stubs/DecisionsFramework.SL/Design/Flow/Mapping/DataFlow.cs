// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): what a component of a form
// produces (data on its outcomes) and consumes, and the data a form takes as custom input.
namespace DecisionsFramework.Design.Flow.Mapping
{
    /// <summary>Gives data on its outcomes.</summary>
    public partial interface IDataProducer
    {
        OutcomeScenarioData[] OutcomeScenarios { get; }
    }

    /// <summary>Takes data: InputData describes what it takes.</summary>
    public partial interface IDataConsumer
    {
        DataDescription[] InputData { get; }
    }

    /// <summary>A piece of data a form takes as custom input.</summary>
    public partial class FormInputDataDescription
    {
    }
}
