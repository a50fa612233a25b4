// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): definition of a sub-total field of a report
// (shown by its output name).
namespace DecisionsFramework.Design.Report.SubcalcFields
{
    public partial class SubCalcFieldDefinition
    {
        /// <summary>Name of the field the sub-total is shown as.</summary>
        public string OutputName { get; set; }
        public string Format { get; set; }

        public override string ToString()
        {
            return OutputName;
        }
    }
}
