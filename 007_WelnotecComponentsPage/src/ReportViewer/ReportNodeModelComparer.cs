/*
 * Treats two report nodes as equal when both their Id and Label strings match, and hashes those
 * same two strings so equal nodes always get equal hash codes.
 */
namespace Welnotec.Components.Page.ReportViewer
{
    using System.Collections.Generic;

    internal class ReportNodeModelComparer : IEqualityComparer<ReportNodeModel>
    {
        public bool Equals(ReportNodeModel x, ReportNodeModel y)
        {
            if (ReferenceEquals(x, y))
                return true;

            if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
                return false;

            return x.Id == y.Id && x.Label == y.Label;
        }

        public int GetHashCode(ReportNodeModel obj)
        {
            if (ReferenceEquals(obj, null))
                return 0;

            int hashStudentName = obj.Label == null ? 0 : obj.Label.GetHashCode();
            int hashStudentCode = obj.Id == null ? 0 : obj.Id.GetHashCode();

            // XOR of both hashes, with a null Label or Id counting as 0.
            return hashStudentName ^ hashStudentCode;
        }
    }
}
