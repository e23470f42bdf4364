using System.Drawing;

namespace SharpAccessory.Math
{
    /// <summary>
    /// Provides plane geometry in image coordinates; angles are in radians.
    /// </summary>
    public static class Geometry
    {
        #region Methods

        /// <summary>
        /// Gets the euclidean distance of two points.
        /// </summary>
        /// <returns>The distance.</returns>
        public static double GetDistance(double x1, double y1, double x2, double y2)
        {
            double dx = x2 - x1;
            double dy = y2 - y1;
            return System.Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// Gets the euclidean distance of two points.
        /// </summary>
        /// <returns>The distance.</returns>
        public static double GetDistance(PointF p1, PointF p2)
        {
            return GetDistance(p1.X, p1.Y, p2.X, p2.Y);
        }

        /// <summary>
        /// Gets the direction from the first to the second point.
        /// </summary>
        /// <returns>The angle in (-π, π].</returns>
        public static double GetAngle(double x1, double y1, double x2, double y2)
        {
            return System.Math.Atan2(y2 - y1, x2 - x1);
        }

        /// <summary>
        /// Gets the direction from the first to the second point.
        /// </summary>
        /// <returns>The angle in (-π, π].</returns>
        public static double GetAngle(PointF p1, PointF p2)
        {
            return GetAngle(p1.X, p1.Y, p2.X, p2.Y);
        }

        /// <summary>
        /// Gets the absolute difference of two directions.
        /// </summary>
        /// <returns>The angle in [0, π].</returns>
        public static double GetAngleBetween(double a, double b)
        {
            double angle = System.Math.Abs(a - b) % (2 * System.Math.PI);
            return angle > System.Math.PI ? 2 * System.Math.PI - angle : angle;
        }

        /// <summary>
        /// Gets the distance of a point from the line through two other points.
        /// </summary>
        /// <param name="a">The first point of the line.</param>
        /// <param name="b">The second point of the line.</param>
        /// <param name="p">The point.</param>
        /// <returns>The distance, not negative, or NaN if <paramref name="a"/> equals <paramref name="b"/>.</returns>
        public static double GetHeight(Point a, Point b, Point p)
        {
            double cross = (double) (b.X - a.X) * (p.Y - a.Y) - (double) (b.Y - a.Y) * (p.X - a.X);
            return System.Math.Abs(cross) / GetDistance(a.X, a.Y, b.X, b.Y);
        }

        #endregion
    }
}
