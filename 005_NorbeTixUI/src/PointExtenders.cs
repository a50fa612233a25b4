using System;
using System.Windows;

namespace NorbeTix.UI
{
	/// <summary>
	/// Distances between points and segments.
	/// </summary>
	public static class PointExtenders
	{
		public static double DistanceToPoint(this Point point, Point other)
		{
			return (point - other).Length;
		}

		/// <summary>
		/// The distance from the point to the segment from start to end; segmentPoint is the
		/// nearest point of the segment.
		/// </summary>
		public static double DistanceToSegment(this Point point, Point start, Point end, out Point segmentPoint)
		{
			Vector segment = end - start;
			double lengthSquared = segment.LengthSquared;
			double t = lengthSquared == 0 ? 0 : Math.Max(0, Math.Min(1, Vector.Multiply(point - start, segment) / lengthSquared));
			segmentPoint = start + t * segment;
			return (point - segmentPoint).Length;
		}

		/// <summary>
		/// The distance from the point to the segment from start to end.
		/// </summary>
		public static double DistanceToSegment(this Point point, Point start, Point end)
		{
			Point segmentPoint;
			return point.DistanceToSegment(start, end, out segmentPoint);
		}

		/// <summary>
		/// The point in polar coordinates around center (angle in radians from the X axis).
		/// </summary>
		public static PolarPoint ToPolar(this Point point, Point center)
		{
			Vector v = point - center;
			return new PolarPoint(center, Math.Atan2(v.Y, v.X), v.Length);
		}
	}
}
