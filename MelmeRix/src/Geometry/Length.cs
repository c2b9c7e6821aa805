/*
 * Computes the Euclidean distance between two points and converts between inches and centimeters
 * at 2.54 cm per inch.
 */
using System;

namespace MelmeRix.Geometry
{
    public static class Length
    {
        public static double OfDistanceBetween(double x1, double y1, double x2, double y2)
        {
            return Math.Sqrt(Math.Pow(x1 - x2, 2) + Math.Pow(y1 - y2, 2));
        }

        public static double InchesToCentimeters(double inches)
        {
            return inches * 2.54;
        }

        public static double CentimetersToInches(double centimeters)
        {
            return centimeters / 2.54;
        }
    }
}
