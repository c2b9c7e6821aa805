/*
 * Converts angles between degrees and radians by the factor π/180, e.g. 180 degrees gives π.
 */
using System;

namespace MelmeRix.Geometry
{
    public static class Angles
    {
        public static double DegreesToRadians(double angleInDegrees) => angleInDegrees * Math.PI / 180.0;

        public static double RadiansToDegrees(double angleInRadians) => angleInRadians * 180.0 / Math.PI;
    }
}
