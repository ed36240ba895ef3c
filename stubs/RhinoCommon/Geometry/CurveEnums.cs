// Part of the plain stand-in for Rhino's SDK: enums used by curve operations.
namespace Rhino.Geometry
{
    public enum CurveOffsetCornerStyle { None = 0, Sharp = 1, Round = 2, Smooth = 3, Chamfer = 4 }
    public enum CurveOrientation { Undefined = 0, Clockwise = -1, CounterClockwise = 1 }
}
