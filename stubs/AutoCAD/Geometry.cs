// Stand-in for AutoCAD's Autodesk.AutoCAD.Geometry: the points, vectors, matrices and collections
// the plug-ins call, computed for real. Not AutoCAD itself.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Point2d
    {
        /// <summary>
        /// X and Y are writable fields in this stub, while AutoCAD's Point2d exposes them as
        /// read-only properties.
        /// </summary>
        public double X, Y;
        public Point2d(double x, double y) { X = x; Y = y; }
    }

    public struct Point3d
    {
        private readonly double _x, _y, _z;
        public Point3d(double x, double y, double z) { _x = x; _y = y; _z = z; }
        public double X { get { return _x; } }
        public double Y { get { return _y; } }
        public double Z { get { return _z; } }

        public Vector3d GetVectorTo(Point3d p) { return new Vector3d(p.X - X, p.Y - Y, p.Z - Z); }
        public Vector3d GetAsVector() { return new Vector3d(X, Y, Z); }
        public Point3d Add(Vector3d v) { return new Point3d(X + v.X, Y + v.Y, Z + v.Z); }
        public double DistanceTo(Point3d p) { return GetVectorTo(p).Length; }
        public Point3d RotateBy(double angle, Vector3d axis, Point3d center)
        {
            return center.Add(center.GetVectorTo(this).RotateBy(angle, axis));
        }
        public Point3d TransformBy(Matrix3d m)
        {
            return new Point3d(m[0, 0] * X + m[0, 1] * Y + m[0, 2] * Z + m[0, 3],
                               m[1, 0] * X + m[1, 1] * Y + m[1, 2] * Z + m[1, 3],
                               m[2, 0] * X + m[2, 1] * Y + m[2, 2] * Z + m[2, 3]);
        }
        public static Point3d operator +(Point3d p, Vector3d v) { return p.Add(v); }
        public static bool operator ==(Point3d a, Point3d b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z; }
        public static bool operator !=(Point3d a, Point3d b) { return !(a == b); }
        public override bool Equals(object o) { return o is Point3d && (Point3d)o == this; }
        public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode(); }
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0},{1},{2})", X, Y, Z);
        }
    }

    public struct Vector3d
    {
        private readonly double _x, _y, _z;
        public Vector3d(double x, double y, double z) { _x = x; _y = y; _z = z; }
        public double X { get { return _x; } }
        public double Y { get { return _y; } }
        public double Z { get { return _z; } }
        public double Length { get { return Math.Sqrt(X * X + Y * Y + Z * Z); } }

        public Vector3d GetNormal()
        {
            double l = Length;
            return l == 0 ? this : new Vector3d(X / l, Y / l, Z / l);
        }
        public Vector3d Negate() { return new Vector3d(-X, -Y, -Z); }
        public Vector3d MultiplyBy(double f) { return new Vector3d(X * f, Y * f, Z * f); }
        public double DotProduct(Vector3d v) { return X * v.X + Y * v.Y + Z * v.Z; }
        public Vector3d CrossProduct(Vector3d v) { return new Vector3d(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X); }
        public double GetAngleTo(Vector3d v)
        {
            double c = DotProduct(v) / (Length * v.Length);
            return Math.Acos(Math.Max(-1.0, Math.Min(1.0, c)));
        }
        /// <summary>Rotation about an axis through the origin, counterclockwise seen from the axis tip.</summary>
        public Vector3d RotateBy(double angle, Vector3d axis)
        {
            Vector3d k = axis.GetNormal();
            double c = Math.Cos(angle), s = Math.Sin(angle);
            return MultiplyBy(c) + k.CrossProduct(this).MultiplyBy(s) + k.MultiplyBy(k.DotProduct(this) * (1 - c));
        }
        public static Vector3d operator *(Vector3d v, double f) { return v.MultiplyBy(f); }
        public static Vector3d operator +(Vector3d a, Vector3d b) { return new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
    }

    /// <summary>A 4x4 transform in rows and columns, applied to column vectors.</summary>
    public struct Matrix3d
    {
        private double[] _m;

        private Matrix3d(double[] m) { _m = m; }
        public double this[int row, int column] { get { return Elements[row * 4 + column]; } }
        private double[] Elements { get { return _m ?? Identity._m; } }

        public static Matrix3d Identity
        {
            get { return new Matrix3d(new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 }); }
        }
        public static Matrix3d Displacement(Vector3d v)
        {
            return new Matrix3d(new double[] { 1, 0, 0, v.X, 0, 1, 0, v.Y, 0, 0, 1, v.Z, 0, 0, 0, 1 });
        }
        /// <summary>Columns are the plane's X, Y and normal axes by the arbitrary-axis rule of DXF.</summary>
        public static Matrix3d PlaneToWorld(Vector3d normal)
        {
            Vector3d n = normal.GetNormal();
            Vector3d ax = (Math.Abs(n.X) < 1.0 / 64 && Math.Abs(n.Y) < 1.0 / 64)
                ? new Vector3d(0, 1, 0).CrossProduct(n).GetNormal()
                : new Vector3d(0, 0, 1).CrossProduct(n).GetNormal();
            Vector3d ay = n.CrossProduct(ax).GetNormal();
            return new Matrix3d(new double[] { ax.X, ay.X, n.X, 0, ax.Y, ay.Y, n.Y, 0, ax.Z, ay.Z, n.Z, 0, 0, 0, 0, 1 });
        }

        /// <summary>this · right</summary>
        public Matrix3d PostMultiplyBy(Matrix3d right)
        {
            double[] a = Elements, b = right.Elements, r = new double[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    for (int k = 0; k < 4; k++)
                        r[i * 4 + j] += a[i * 4 + k] * b[k * 4 + j];
            return new Matrix3d(r);
        }

        /// <summary>Gauss-Jordan elimination with partial pivoting.</summary>
        public Matrix3d Inverse()
        {
            double[] a = (double[])Elements.Clone(), r = (double[])Identity._m.Clone();
            for (int c = 0; c < 4; c++)
            {
                int p = c;
                for (int i = c + 1; i < 4; i++) if (Math.Abs(a[i * 4 + c]) > Math.Abs(a[p * 4 + c])) p = i;
                if (a[p * 4 + c] == 0) throw new InvalidOperationException("Matrix is singular");
                for (int j = 0; j < 4; j++)
                {
                    double t = a[c * 4 + j]; a[c * 4 + j] = a[p * 4 + j]; a[p * 4 + j] = t;
                    t = r[c * 4 + j]; r[c * 4 + j] = r[p * 4 + j]; r[p * 4 + j] = t;
                }
                double d = a[c * 4 + c];
                for (int j = 0; j < 4; j++) { a[c * 4 + j] /= d; r[c * 4 + j] /= d; }
                for (int i = 0; i < 4; i++)
                {
                    if (i == c) continue;
                    double f = a[i * 4 + c];
                    for (int j = 0; j < 4; j++) { a[i * 4 + j] -= f * a[c * 4 + j]; r[i * 4 + j] -= f * r[c * 4 + j]; }
                }
            }
            return new Matrix3d(r);
        }
    }

    /// <summary>
    /// This is a plain List&lt;Point3d&gt; in the stub, while AutoCAD's Point3dCollection is a
    /// disposable wrapper class rather than a List.
    /// </summary>
    public class Point3dCollection : List<Point3d> { }
    public class DoubleCollection : List<double> { }
}
