// Part of the plain stand-in for Rhino's SDK: Interval.
using System;

namespace Rhino.Geometry
{
    public struct Interval : IEquatable<Interval>
    {
        public double T0 { get; set; }
        public double T1 { get; set; }

        public Interval(double t0, double t1) { T0 = t0; T1 = t1; }

        public double Length => T1 - T0;

        public double NormalizedParameterAt(double intervalParameter) => (intervalParameter - T0) / (T1 - T0);

        public static bool operator ==(Interval a, Interval b) => a.T0 == b.T0 && a.T1 == b.T1;
        public static bool operator !=(Interval a, Interval b) => !(a == b);
        public bool Equals(Interval other) => this == other;
        public override bool Equals(object obj) => obj is Interval i && this == i;
        public override int GetHashCode() => HashCode.Combine(T0, T1);
        public override string ToString() => T0.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + T1.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}
