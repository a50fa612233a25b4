/*
 * Reads both points in the source element's coordinates and takes target's polar form relative to
 * source. It keeps that angle and replaces the distance with the given one.
 */
using NorbeTix.UI;
using System.Windows;

namespace Welnotec.Designers.Common.Mapping
{
    public static class Extenders
    {
        public static GlobalPoint MoveToward(this GlobalPoint source, GlobalPoint target, double distance)
        {
            UIElement common = source.SourceElement;
            Point a = source.GetPoint(common), b = target.GetPoint(common);
            PolarPoint p = b.ToPolar(a);
            p.Distance = distance;
            return new GlobalPoint(common, p.ToCartesian());
        }
    }
}
