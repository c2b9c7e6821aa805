/*
 * Computes plane-figure areas from side lengths, radii, heights or an angle in radians; the inputs
 * are not checked.
 */
using System;

namespace MelmeRix.Geometry
{
    public static class Area
    {
        public static double OfTriangleFromLengthOfSides(double side1, double side2, double side3)
        {
            // Heron's formula with s as the semiperimeter: sides 3, 4, 5 give s = 6 and
            // sqrt(6·3·2·1) = 6. Sides that cannot form a triangle make the product negative, and
            // Math.Sqrt then returns NaN.
            var s = (side1 + side2 + side3) / 2.0;
            return Math.Sqrt(s * (s - side1) * (s - side2) * (s - side3));
        }

        public static double OfTriangleFromAngleAndTwoSides(double side1, double side2, double angleInRadians)
        {
            return 0.5 * side1 * side2 * Math.Sin(angleInRadians);
        }

        public static double OfSquare(double side)
        {
            return side * side;
        }

        public static double OfRectangle(double side1, double side2)
        {
            return side1 * side2;
        }

        public static double OfParallelogram(double side, double height)
        {
            return side * height;
        }

        public static double OfTrapezoid(double side1, double side2, double height)
        {
            // Averages the two parallel sides and multiplies by the height: sides 2 and 4 with
            // height 3 give 9.
            return height / 2.0 * (side1 + side2);
        }

        public static double OfCircle(double radius)
        {
            return Math.PI * radius * radius;
        }

        public static double OfEllipse(double radius1, double radius2)
        {
            return Math.PI * radius1 * radius2;
        }
    }
}
