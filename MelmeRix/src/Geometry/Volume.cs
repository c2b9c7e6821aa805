/*
 * Computes solid volumes. The cylinder, cone and square pyramid reuse Area for their base, and
 * pyramids and cones take a third of the matching prism or cylinder.
 */
using System;

namespace MelmeRix.Geometry
{
    public static class Volume
    {
        public static double OfCube(double side)
        {
            return side * side * side;
        }

        public static double OfRectangularPrism(double side1, double side2, double side3)
        {
            return side1 * side2 * side3;
        }

        public static double OfCylinder(double radius, double height)
        {
            return Area.OfCircle(radius) * height;
        }

        public static double OfCone(double radius, double height)
        {
            // A third of the cylinder with the same base and height: radius 3 and height 1 give
            // 9π/3 = 3π.
            return Area.OfCircle(radius) * height / 3;
        }

        public static double OfPyramidWithSquareBase(double side, double height)
        {
            return Area.OfSquare(side) * height / 3;
        }

        public static double OfIrregularPyramid(double baseArea, double height)
        {
            return baseArea * height / 3.0;
        }

        public static double OfIrregularPrism(double baseArea, double height)
        {
            return baseArea * height;
        }

        public static double OfSphere(double radius)
        {
            // Computes 4/3·π·r³, so radius 3 gives 36π; the ellipsoid replaces r³ with the product
            // of its three radii.
            return (radius * radius * radius) * Math.PI * 4.0 / 3.0;
        }

        public static double OfEllipsoid(double radius1, double radius2, double radius3)
        {
            return (radius1 * radius2 * radius3) * Math.PI * 4.0 / 3.0;
        }
    }
}
