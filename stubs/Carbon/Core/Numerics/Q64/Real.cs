// Stand-in for the Carbon engine's deterministic fixed-point numbers (Carbon.Core.Numerics.Q64): Real and the
// vector, circle and rectangle types built on it. This stand-in keeps the value in a double.
using System;

namespace Carbon.Core.Numerics.Q64
{
    [Serializable]
    public struct Real : IEquatable<Real>, IComparable<Real>
    {
        private readonly double mValue;

        private Real(double value)
        {
            mValue = value;
        }

        public static Real Zero { get { return new Real(0); } }
        public static Real One { get { return new Real(1); } }
        public static Real Two { get { return new Real(2); } }

        public static Real UnsafeFromFloat(float value) { return new Real(value); }

        public static implicit operator Real(int value) { return new Real(value); }
        public static explicit operator Real(double value) { return new Real(value); }
        public static explicit operator float(Real value) { return (float)value.mValue; }
        public static explicit operator int(Real value) { return (int)value.mValue; }

        public static Real operator +(Real a, Real b) { return new Real(a.mValue + b.mValue); }
        public static Real operator -(Real a, Real b) { return new Real(a.mValue - b.mValue); }
        public static Real operator -(Real a) { return new Real(-a.mValue); }
        public static Real operator *(Real a, Real b) { return new Real(a.mValue * b.mValue); }
        public static Real operator /(Real a, Real b) { return new Real(a.mValue / b.mValue); }
        public static bool operator <(Real a, Real b) { return a.mValue < b.mValue; }
        public static bool operator >(Real a, Real b) { return a.mValue > b.mValue; }
        public static bool operator <=(Real a, Real b) { return a.mValue <= b.mValue; }
        public static bool operator >=(Real a, Real b) { return a.mValue >= b.mValue; }
        public static bool operator ==(Real a, Real b) { return a.mValue == b.mValue; }
        public static bool operator !=(Real a, Real b) { return a.mValue != b.mValue; }

        public float ToFloat() { return (float)mValue; }
        public int CompareTo(Real other) { return mValue.CompareTo(other.mValue); }
        public bool Equals(Real other) { return mValue == other.mValue; }
        public override bool Equals(object other) { return other is Real r && Equals(r); }
        public override int GetHashCode() { return mValue.GetHashCode(); }
        public override string ToString() { return mValue.ToString("0.###"); }
    }

    public static class Math
    {
        public static Real Max(Real a, Real b) { return a > b ? a : b; }
        public static Real Min(Real a, Real b) { return a < b ? a : b; }
    }

    [Serializable]
    public struct Vector2
    {
        public Real x;
        public Real y;

        public Vector2(Real x, Real y)
        {
            this.x = x;
            this.y = y;
        }

        public static explicit operator UnityEngine.Vector2(Vector2 v)
        {
            return new UnityEngine.Vector2((float)v.x, (float)v.y);
        }

        public static implicit operator Vector2(UnityEngine.Vector2 v)
        {
            return new Vector2(Real.UnsafeFromFloat(v.x), Real.UnsafeFromFloat(v.y));
        }
    }

    [Serializable]
    public struct Vector3
    {
        public Real x;
        public Real y;
        public Real z;

        public Vector3(Real x, Real y, Real z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public UnityEngine.Vector3 ToVector3()
        {
            return new UnityEngine.Vector3((float)x, (float)y, (float)z);
        }

        public static implicit operator Vector3(UnityEngine.Vector3 v)
        {
            return new Vector3(Real.UnsafeFromFloat(v.x), Real.UnsafeFromFloat(v.y), Real.UnsafeFromFloat(v.z));
        }
    }

    [Serializable]
    public struct Circle
    {
        public Vector2 Center;
        public Real Radius;

        public Circle(Vector2 center, Real radius)
        {
            Center = center;
            Radius = radius;
        }
    }

    [Serializable]
    public struct Rect
    {
        public Real X;
        public Real Y;
        public Real Width;
        public Real Height;

        public Rect(Real x, Real y, Real width, Real height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y)
        {
        }

        public Real XMax { get { return X + Width; } }
        public Real YMax { get { return Y + Height; } }

        public bool Contains(Real x, Real y) { return x >= X && x <= XMax && y >= Y && y <= YMax; }

        public bool IsSubsetOf(Rect other) { return X >= other.X && Y >= other.Y && XMax <= other.XMax && YMax <= other.YMax; }

        // The part both rectangles cover (empty: none).
        public Rect Intersection(Rect other)
        {
            var x = Math.Max(X, other.X);
            var y = Math.Max(Y, other.Y);
            return new Rect(x, y, Math.Max(Math.Min(XMax, other.XMax) - x, Real.Zero), Math.Max(Math.Min(YMax, other.YMax) - y, Real.Zero));
        }
    }
}
