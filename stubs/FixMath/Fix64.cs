// Stand-in for the FixMath.NET fixed-point library: a Q32.32 fixed-point number with the members the battle code calls.
using System;

namespace FixMath.NET
{
    [Serializable]
    public struct Fix64 : IEquatable<Fix64>, IComparable<Fix64>
    {
        private const int FRACTIONAL_BITS = 32;
        private const long ONE = 1L << FRACTIONAL_BITS;

        public readonly long RawValue;

        public static readonly Fix64 zero = new Fix64(0);
        public static readonly Fix64 Zero = zero;
        public static readonly Fix64 one = new Fix64(ONE);
        public static readonly Fix64 _one = new Fix64(-ONE);
        public static readonly Fix64 hundred = new Fix64(100 * ONE);
        public static readonly Fix64 DECIMAL_DOT_1 = FromRaw(ONE / 10);
        public static readonly Fix64 MaxValue = new Fix64(long.MaxValue);
        public static readonly Fix64 MinValue = new Fix64(long.MinValue);

        private Fix64(long rawValue)
        {
            this.RawValue = rawValue;
        }

        public Fix64(int value)
        {
            this.RawValue = value * ONE;
        }

        public static Fix64 FromRaw(long rawValue) => new Fix64(rawValue);

        public static Fix64 New(int value) => new Fix64(value * ONE);

        public static Fix64 New(long value) => new Fix64(value * ONE);

        public static Fix64 New(float value) => (Fix64)value;

        public static Fix64 New(double value) => (Fix64)value;

        public int int_value => (int)(this.RawValue >> FRACTIONAL_BITS);

        public long long_value => this.RawValue >> FRACTIONAL_BITS;

        public float flt_value => (float)this.RawValue / ONE;

        public double dbl_value => (double)this.RawValue / ONE;

        public static Fix64 Abs(Fix64 value) => value.RawValue < 0 ? new Fix64(-value.RawValue) : value;

        public static Fix64 Min(Fix64 a, Fix64 b) => a.RawValue <= b.RawValue ? a : b;

        public static Fix64 Max(Fix64 a, Fix64 b) => a.RawValue >= b.RawValue ? a : b;

        public static Fix64 Floor(Fix64 value) => new Fix64(value.RawValue & ~(ONE - 1));

        public static Fix64 Ceiling(Fix64 value) => (value.RawValue & (ONE - 1)) == 0 ? value : Floor(value) + one;

        /// <summary>
        /// Halves round up here (2.5 gives 3, -2.5 gives -2), whereas FixMath.NET's Round sends a
        /// value exactly halfway to the even neighbour (2.5 gives 2).
        /// </summary>
        public static Fix64 Round(Fix64 value) => Floor(value + new Fix64(ONE / 2));

        /// <summary>
        /// Pow and Sqrt go through double maths here, unlike FixMath.NET, which works them out in
        /// fixed-point integer steps, so the low bits of results can differ from the library's.
        /// </summary>
        public static Fix64 Pow(Fix64 b, Fix64 exp) => (Fix64)Math.Pow(b.dbl_value, exp.dbl_value);

        /// <summary>
        /// A negative value makes FixMath.NET's Sqrt throw ArgumentOutOfRangeException; this stub
        /// makes no such check.
        /// </summary>
        public static Fix64 Sqrt(Fix64 value) => (Fix64)Math.Sqrt(value.dbl_value);

        public static Fix64 operator +(Fix64 a, Fix64 b) => new Fix64(a.RawValue + b.RawValue);

        public static Fix64 operator -(Fix64 a, Fix64 b) => new Fix64(a.RawValue - b.RawValue);

        public static Fix64 operator -(Fix64 a) => new Fix64(-a.RawValue);

        public static Fix64 operator *(Fix64 a, Fix64 b) => new Fix64((long)(((Int128)a.RawValue * b.RawValue) >> FRACTIONAL_BITS));

        public static Fix64 operator /(Fix64 a, Fix64 b)
        {
            if (b.RawValue == 0)
            {
                throw new DivideByZeroException();
            }
            return new Fix64((long)(((Int128)a.RawValue << FRACTIONAL_BITS) / b.RawValue));
        }

        public static Fix64 operator %(Fix64 a, Fix64 b) => new Fix64(a.RawValue % b.RawValue);

        public static Fix64 operator ++(Fix64 a) => a + one;

        public static Fix64 operator --(Fix64 a) => a - one;

        public static bool operator ==(Fix64 a, Fix64 b) => a.RawValue == b.RawValue;

        public static bool operator !=(Fix64 a, Fix64 b) => a.RawValue != b.RawValue;

        public static bool operator >(Fix64 a, Fix64 b) => a.RawValue > b.RawValue;

        public static bool operator <(Fix64 a, Fix64 b) => a.RawValue < b.RawValue;

        public static bool operator >=(Fix64 a, Fix64 b) => a.RawValue >= b.RawValue;

        public static bool operator <=(Fix64 a, Fix64 b) => a.RawValue <= b.RawValue;

        public static implicit operator Fix64(int value) => new Fix64(value * ONE);

        public static implicit operator Fix64(long value) => new Fix64(value * ONE);

        public static implicit operator Fix64(float value) => new Fix64((long)Math.Round((double)value * ONE));

        public static explicit operator Fix64(double value) => new Fix64((long)Math.Round(value * ONE));

        public static explicit operator int(Fix64 value) => value.int_value;

        public static explicit operator long(Fix64 value) => value.long_value;

        public static explicit operator float(Fix64 value) => value.flt_value;

        public static explicit operator double(Fix64 value) => value.dbl_value;

        public bool Equals(Fix64 other) => this.RawValue == other.RawValue;

        public override bool Equals(object obj) => obj is Fix64 other && this.Equals(other);

        public override int GetHashCode() => this.RawValue.GetHashCode();

        public int CompareTo(Fix64 other) => this.RawValue.CompareTo(other.RawValue);

        public override string ToString() => this.dbl_value.ToString("0.####", System.Globalization.CultureInfo.InvariantCulture);
    }
}
