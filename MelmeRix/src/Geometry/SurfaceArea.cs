/*
 * Computes surface areas: six square faces for a cube and 4πr² for a sphere.
 */
using System;

namespace MelmeRix.Geometry
{
    public static class SurfaceArea
    {
        public static double OfCube(double side)
        {
            return 6.0 * side * side;
        }

        public static double OfSphere(double radius)
        {
            return 4.0 * Math.PI * radius * radius;
        }
    }
}
