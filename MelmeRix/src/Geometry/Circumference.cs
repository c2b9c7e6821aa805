/*
 * Computes perimeters: four sides for a square, twice the sum of two sides for a rectangle, and
 * 2πr for a circle.
 */
namespace MelmeRix.Geometry
{
    public static class Circumference
    {
        public static double OfSquare(double side)
        {
            return 4.0 * side;
        }

        public static double OfRectangle(double side1, double side2)
        {
            return 2.0*(side1 + side2);
        }

        public static double OfCircle(double radius)
        {
            return 2.0 * System.Math.PI * radius;
        }
    }
}
