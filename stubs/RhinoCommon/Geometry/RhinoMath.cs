// Part of the plain stand-in for Rhino's SDK: RhinoMath (angle conversion and the "unset" marker).
using System;

namespace Rhino
{
    public static class RhinoMath
    {
        public const double UnsetValue = -1.23432101234321e+308;
        public static double ToRadians(double degrees) => degrees * Math.PI / 180.0;
        public static bool IsValidDouble(double x) => x != UnsetValue && !double.IsNaN(x) && !double.IsInfinity(x);
    }
}
