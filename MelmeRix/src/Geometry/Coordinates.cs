/*
 * Converts between polar and Cartesian coordinates, with angles in radians.
 */
using System;

namespace MelmeRix.Geometry
{
    public static class Coordinates
    {
        public static void PolarToCartesian(double radius, double angleInRadians, out double x, out double y)
        {
            x = radius * Math.Cos(angleInRadians);
            y = radius * Math.Sin(angleInRadians);
        }

        public static void CartesianToPolar(double x, double y, out double radius, out double angleInRadians)
        {
            radius = Math.Sqrt(x * x + y * y);
            angleInRadians = Math.Atan2(y, x);

            if ((x >= 0 && y >= 0))          // Quadrant I
            {
            }
            else if (x < 0 && y >= 0)        // Quadrant II
            {
            }
            else if (x < 0 && y < 0)         // Quadrant III
            {
                angleInRadians += 2 * Math.PI;
            }
            else if (x >= 0 && y < 0)        // Quadrant IV
            {
                angleInRadians += 2 * Math.PI;
            }
        }
    }
}
