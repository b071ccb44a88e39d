// Stand-in for the FixMath.NET fixed-point library: a vector of three Fix64 values.
using System;

namespace FixMath.NET
{
    [Serializable]
    public struct Fix3 : IEquatable<Fix3>
    {
        public Fix64 x;
        public Fix64 y;
        public Fix64 z;

        public static readonly Fix3 zero = new Fix3(Fix64.zero, Fix64.zero, Fix64.zero);
        public static readonly Fix3 one = new Fix3(Fix64.one, Fix64.one, Fix64.one);
        public static readonly Fix3 right = new Fix3(Fix64.one, Fix64.zero, Fix64.zero);

        public Fix3(Fix64 x, Fix64 y, Fix64 z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Fix64 sqrMagnitude => this.x * this.x + this.y * this.y + this.z * this.z;

        public Fix64 magnitude => Fix64.Sqrt(this.sqrMagnitude);

        public static Fix64 Distance(Fix3 a, Fix3 b) => (a - b).magnitude;

        public static Fix3 operator +(Fix3 a, Fix3 b) => new Fix3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Fix3 operator -(Fix3 a, Fix3 b) => new Fix3(a.x - b.x, a.y - b.y, a.z - b.z);

        public static Fix3 operator -(Fix3 a) => new Fix3(-a.x, -a.y, -a.z);

        public static Fix3 operator *(Fix3 a, Fix64 d) => new Fix3(a.x * d, a.y * d, a.z * d);

        public static Fix3 operator *(Fix64 d, Fix3 a) => a * d;

        public static Fix3 operator /(Fix3 a, Fix64 d) => new Fix3(a.x / d, a.y / d, a.z / d);

        public static bool operator ==(Fix3 a, Fix3 b) => a.Equals(b);

        public static bool operator !=(Fix3 a, Fix3 b) => !a.Equals(b);

        public bool Equals(Fix3 other) => this.x == other.x && this.y == other.y && this.z == other.z;

        public override bool Equals(object obj) => obj is Fix3 other && this.Equals(other);

        public override int GetHashCode() => HashCode.Combine(this.x, this.y, this.z);

        public override string ToString() => $"({this.x}, {this.y}, {this.z})";
    }
}
