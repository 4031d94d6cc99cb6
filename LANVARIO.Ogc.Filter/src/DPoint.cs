/*
 * Holds a point's X, Y, Z and M with a Dimensions tag. The two-argument constructor zeroes Z and M
 * and tags the point XY, and the four-argument one tags it XYZM. Equality needs matching tags and
 * exactly equal coordinates.
 */
using System;

namespace LANVARIO.Ogc.Filter
{
    internal struct DPoint
    {
        internal double X;
        internal double Y;
        internal double Z;
        internal double M;

        internal Dimensions Dimensions;

        internal DPoint(double x, double y)
        {
            X = x;
            Y = y;
            Z = M = 0.0;
            Dimensions = Dimensions.XY;
        }

        internal DPoint(double x, double y, double z, double m)
        {
            X = x;
            Y = y;
            Z = z;
            M = m;
            Dimensions = Dimensions.XYZM;
        }

        public override int GetHashCode()
        {
            // Each coordinate is cut to an int before the XOR, so (1.7, 2.2) and (1.2, 2.9) both
            // give 1 ^ 2 before Dimensions is mixed in.
            return ((int)X ^ (int)Y ^ (int)Z ^ (int)M ^ (int)Dimensions);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is DPoint))
                return false;

            return Equals((DPoint)obj);
        }

        public bool Equals(DPoint other)
        {
            return (Dimensions == other.Dimensions &&
                    X == other.X &&
                    Y == other.Y &&
                    Z == other.Z &&
                    M == other.M);
        }

        public static bool operator ==(DPoint point1, DPoint point2)
        {
            return point1.Equals(point2);
        }

        public static bool operator !=(DPoint point1, DPoint point2)
        {
            return !point1.Equals(point2);
        }
    }
}
