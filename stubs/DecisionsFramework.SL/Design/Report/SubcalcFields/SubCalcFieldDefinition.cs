// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): definition of a sub-total field of a report.
namespace DecisionsFramework.Design.Report.SubcalcFields
{
    public class SubCalcFieldDefinition
    {
    }
}
