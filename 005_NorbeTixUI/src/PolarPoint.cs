/*
 * Holds a point as an angle and a distance from a center, and converts it to screen coordinates.
 */
using System;
using System.Windows;

namespace NorbeTix.UI
{
    public struct PolarPoint
    {
        public Point Center { get; set; }
        public double Angle { get; set; }
        public double Distance { get; set; }

        public PolarPoint(Point center, double angle, double distance)
            : this()
        {
            this.Center = center;
            this.Angle = angle;
            this.Distance = distance;
        }

        public Point ToCartesian()
        {
            // Math.Cos and Math.Sin take radians, so Angle must be in radians.
            double x = Center.X + Math.Cos(this.Angle) * this.Distance;
            double y = Center.Y + Math.Sin(this.Angle) * this.Distance;

            return new Point(x, y);
        }

        public double AngleInDegrees
        {
            get
            {
                // The factor converts radians to degrees: an Angle of π/2 gives about 90.
                return Angle * 57.2957795;
            }
        }
    }
}
