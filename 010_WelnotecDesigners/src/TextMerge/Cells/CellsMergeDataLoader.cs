/*
 * Gives the cells merge designer its own loader type with the base text merge behavior unchanged;
 * it only forwards the session id to the base constructor, which rejects an empty one.
 */
using System.Windows.Controls;
using static NorbeTix.UI.SilverServices;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.Design;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities;
namespace Welnotec.Designers.TextMerge.Cells
{
    public class CellsMergeDataLoader : BaseTextMergeDataLoader
    {
        public CellsMergeDataLoader(string textMergeSessionId) : base(textMergeSessionId) { }
    }
}
