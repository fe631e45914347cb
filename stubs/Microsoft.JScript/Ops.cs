// Stands in for the Microsoft.JScript runtime (not in Mono): conversions and operators with
// JavaScript's rules (truthiness, ==, ===, <, +, typeof) over .NET values and script values.
using System;
using System.Globalization;
using System.Reflection;
using Microsoft.JScript.Vsa;

namespace Microsoft.JScript
{
	public static class Convert
	{
		internal static bool IsUndefined(object v) { return v is Undefined || v is Missing; }
		internal static bool IsNullish(object v) { return v == null || v is DBNull || IsUndefined(v); }
		internal static bool IsNumber(object v)
		{
			if (v == null || v is Enum) return v != null;
			switch (Type.GetTypeCode(v.GetType()))
			{
				case TypeCode.SByte: case TypeCode.Byte: case TypeCode.Int16: case TypeCode.UInt16: case TypeCode.Int32:
				case TypeCode.UInt32: case TypeCode.Int64: case TypeCode.UInt64: case TypeCode.Single: case TypeCode.Double:
				case TypeCode.Decimal: return true;
			}
			return false;
		}
		internal static bool IsString(object v) { return v is string || v is char; }

		// Objects become primitives as JavaScript does: script objects through valueOf/toString,
		// .NET objects through their text.
		internal static object ToPrimitive(object v)
		{
			if (IsNullish(v) || v is bool || IsNumber(v) || IsString(v)) return v;
			if (v is JSObject) return ((JSObject)v).Primitive();
			if (v is DateTime) return v.ToString();
			return v.ToString();
		}

		public static bool ToBoolean(object value)
		{
			if (IsNullish(value)) return false;
			if (value is bool) return (bool)value;
			if (IsNumber(value)) { double d = ToNumber(value); return d != 0 && !double.IsNaN(d); }
			if (value is string) return ((string)value).Length != 0;
			return true;
		}
		public static bool ToBoolean(object value, bool explicitConversion) { return ToBoolean(value); }

		public static double ToNumber(object value)
		{
			if (IsUndefined(value)) return double.NaN;
			if (value == null || value is DBNull) return 0;
			if (value is bool) return (bool)value ? 1 : 0;
			if (value is Enum) return System.Convert.ToDouble(System.Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType())));
			if (IsNumber(value)) return System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
			if (value is char) return ToNumber(value.ToString());
			if (value is string) return ToNumber((string)value);
			return ToNumber(ToPrimitive(value));
		}
		public static double ToNumber(string str)
		{
			string s = str.Trim();
			if (s.Length == 0) return 0;
			if (s.StartsWith("0x") || s.StartsWith("0X"))
			{
				// Hex text is read as a signed 64-bit value, so 0xFFFFFFFFFFFFFFFF gives -1 and a
				// value past sixteen hex digits gives NaN, whereas JavaScript reads any number of
				// hex digits as a positive number.
				long n; return long.TryParse(s.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out n) ? n : double.NaN;
			}
			if (s == "Infinity" || s == "+Infinity") return double.PositiveInfinity;
			if (s == "-Infinity") return double.NegativeInfinity;
			double d;
			return double.TryParse(s, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out d) ? d : double.NaN;
		}

		public static int ToInt32(object value)
		{
			double d = ToNumber(value);
			if (double.IsNaN(d) || double.IsInfinity(d)) return 0;
			double t = Math.Truncate(d) % 4294967296.0;
			return unchecked((int)(uint)(t < 0 ? t + 4294967296.0 : t));
		}

		public static string ToString(object value) { return ToString(value, true); }
		public static string ToString(object value, bool explicitOK)
		{
			if (IsUndefined(value)) return "undefined";
			if (value == null || value is DBNull) return "null";
			if (value is bool) return (bool)value ? "true" : "false";
			if (value is string) return (string)value;
			if (IsNumber(value) && !(value is Enum)) return ToString(ToNumber(value));
			return value.ToString();
		}
		public static string ToString(double d)
		{
			if (double.IsNaN(d)) return "NaN";
			if (double.IsInfinity(d)) return d > 0 ? "Infinity" : "-Infinity";
			if (d == Math.Truncate(d) && Math.Abs(d) < 1e21) return d.ToString("0", CultureInfo.InvariantCulture);
			// Non-integers go through .NET round-trip text, which switches to exponent form below
			// 1e-4, so 0.00001 gives 1e-05, whereas JavaScript writes 0.00001 and uses exponent
			// form only below 1e-6, and then without a padded digit (1e-7, not 1e-07).
			return d.ToString("R", CultureInfo.InvariantCulture).Replace("E+", "e+").Replace("E-", "e-");
		}

		// Script values stay as they are; JScript would box primitives, which changes nothing here.
		public static object ToObject(object value, VsaEngine engine) { return value; }

		public static object Coerce2(object value, TypeCode target, bool truncationPermitted)
		{
			switch (target)
			{
				case TypeCode.Boolean: return ToBoolean(value);
				case TypeCode.String: return ToString(value, true);
				case TypeCode.Double: return ToNumber(value);
				case TypeCode.Object: return value;
				case TypeCode.DateTime: return ToDateTime(value);
				case TypeCode.Char: return value is char ? value : (object)ToString(value, true)[0];
				case TypeCode.Decimal: return (decimal)ToNumber(value);
				case TypeCode.Int32: return ToInt32(value);
				default:
					double d = ToNumber(value);
					if (double.IsNaN(d)) d = 0;
					return System.Convert.ChangeType(target == TypeCode.Single ? d : Math.Truncate(d), target, CultureInfo.InvariantCulture);
			}
		}

		internal static DateTime ToDateTime(object value)
		{
			if (value is DateTime) return (DateTime)value;
			if (value is JSObject) { DateTime? d = ((JSObject)value).AsDate(); if (d.HasValue) return d.Value; }
			if (IsNumber(value)) return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(ToNumber(value)).ToLocalTime();
			return DateTime.Parse(ToString(value, true), CultureInfo.CurrentCulture);
		}

		public static object CoerceT(object value, Type t, bool explicitOK) { return Binder.ConvertTo(value, t); }

		public static double CheckIfDoubleIsInteger(double d)
		{
			if (d == Math.Truncate(d)) return d;
			throw new JScriptException("Type mismatch");
		}
	}

	public class Equality
	{
		readonly int op;
		public Equality(int operatorTok) { op = operatorTok; }
		public bool EvaluateEquality(object v1, object v2) { bool eq = JScriptEquals(v1, v2); return op == (int)JSToken.NotEqual ? !eq : eq; }

		public static bool JScriptEquals(object v1, object v2)
		{
			if (Convert.IsNullish(v1) || Convert.IsNullish(v2)) return Convert.IsNullish(v1) && Convert.IsNullish(v2);
			bool p1 = v1 is bool || Convert.IsNumber(v1) || Convert.IsString(v1), p2 = v2 is bool || Convert.IsNumber(v2) || Convert.IsString(v2);
			if (p1 && p2)
			{
				if (Convert.IsString(v1) && Convert.IsString(v2)) return v1.ToString() == v2.ToString();
				return Convert.ToNumber(v1) == Convert.ToNumber(v2);
			}
			if (p1 || p2) return JScriptEquals(Convert.ToPrimitive(v1), Convert.ToPrimitive(v2));
			return StrictEquality.SameObject(v1, v2);
		}
	}

	public static class StrictEquality
	{
		public static bool JScriptStrictEquals(object v1, object v2)
		{
			if (Convert.IsUndefined(v1) || Convert.IsUndefined(v2)) return Convert.IsUndefined(v1) && Convert.IsUndefined(v2);
			if (v1 == null || v1 is DBNull || v2 == null || v2 is DBNull) return (v1 == null || v1 is DBNull) && (v2 == null || v2 is DBNull);
			if (Convert.IsString(v1) || Convert.IsString(v2)) return Convert.IsString(v1) && Convert.IsString(v2) && v1.ToString() == v2.ToString();
			if (v1 is bool || v2 is bool) return v1 is bool && v2 is bool && (bool)v1 == (bool)v2;
			if (Convert.IsNumber(v1) || Convert.IsNumber(v2)) return Convert.IsNumber(v1) && Convert.IsNumber(v2) && Convert.ToNumber(v1) == Convert.ToNumber(v2);
			return SameObject(v1, v2);
		}
		internal static bool SameObject(object v1, object v2)
		{
			if (v1 is JSObject && v2 is JSObject) return ((JSObject)v1).value == ((JSObject)v2).value;
			return ReferenceEquals(v1, v2) || (v1.GetType().IsValueType && v1.Equals(v2));
		}
	}

	public class Relational
	{
		readonly int op;
		public Relational(int operatorTok) { op = operatorTok; }

		// Negative, zero or positive as v1 is below, equal to or above v2. When the values do not
		// compare (NaN, undefined), the answer makes this operator's test false.
		public double EvaluateRelational(object v1, object v2)
		{
			object a = Convert.ToPrimitive(v1), b = Convert.ToPrimitive(v2);
			if (Convert.IsString(a) && Convert.IsString(b)) return Math.Sign(string.CompareOrdinal(a.ToString(), b.ToString()));
			double x = Convert.ToNumber(a), y = Convert.ToNumber(b);
			if (double.IsNaN(x) || double.IsNaN(y))
				return op == (int)JSToken.GreaterThan || op == (int)JSToken.GreaterThanEqual ? -1 : 1;
			return x < y ? -1 : x > y ? 1 : 0;
		}
	}

	public static class Plus
	{
		public static object DoOp(object v1, object v2)
		{
			object a = Convert.ToPrimitive(v1), b = Convert.ToPrimitive(v2);
			if (Convert.IsString(a) || Convert.IsString(b)) return Convert.ToString(a, true) + Convert.ToString(b, true);
			return Convert.ToNumber(a) + Convert.ToNumber(b);
		}
	}

	public static class Typeof
	{
		public static string JScriptTypeof(object value)
		{
			if (Convert.IsUndefined(value)) return "undefined";
			if (value == null || value is DBNull) return "object";
			if (value is bool) return "boolean";
			if (Convert.IsString(value)) return "string";
			if (Convert.IsNumber(value) && !(value is Enum)) return "number";
			if (value is JSObject) return ((JSObject)value).TypeOf();
			if (value is Type || value is ClrMethod || value is Delegate) return "function";
			return "object";
		}
	}

	public class JScriptException : Exception
	{
		internal readonly object value;
		public JScriptException(string message) : base(message) { }
		internal JScriptException(string message, object value, Exception inner) : base(message, inner) { this.value = value; }
	}
}
