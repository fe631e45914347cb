// Stands in for the Microsoft.JScript runtime (not in Mono): late-bound calls, member access and
// indexing on .NET objects (by reflection, with overload choice and argument conversion) and on
// script objects, arrays and functions.
using System;
using System.Collections;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Microsoft.JScript.Vsa;

namespace Microsoft.JScript
{
	public sealed class LateBinding
	{
		public object obj;
		readonly string name;

		public LateBinding(string name) : this(name, null) { }
		public LateBinding(string name, object obj) { this.name = name; this.obj = obj; }

		// Without an object the name is a variable of the current scope.
		object Lookup()
		{
			object v = ((IActivationObject)VsaEngine.CreateEngine().ScriptObjectStackTop()).GetMemberValue(name, 0);
			return v is Missing ? VsaEngine.CreateEngine().Host.LookupName(name) : v;
		}

		public object Call(object[] args, bool construct, bool brackets, VsaEngine engine)
		{
			if (obj == null || construct || brackets) return CallValue(obj, GetNonMissingValue(), args, construct, brackets, engine);
			return Binder.InvokeMember(obj, name, args);
		}

		public object GetNonMissingValue()
		{
			object v = obj == null ? Lookup() : Binder.GetMember(obj, name);
			return v is Missing ? Undefined.Value : v;
		}

		public void SetValue(object value) { Binder.SetMember(obj, name, value); }

		public static object CallValue(object thisob, object val, object[] arguments, bool construct, bool brackets, VsaEngine engine)
		{
			if (brackets) return Binder.Index(val, arguments);
			if (construct) return Binder.Construct(val, arguments);
			return Binder.CallFunction(val, thisob, arguments);
		}

		public static object CallValue2(object val, object thisob, object[] arguments, bool construct, bool brackets, VsaEngine engine)
		{ return CallValue(thisob, val, arguments, construct, brackets, engine); }
	}

	// A .NET method group with the object it was read from; calling it picks the overload.
	internal sealed class ClrMethod
	{
		internal readonly object target; internal readonly MethodBase[] methods; internal readonly string name;
		internal ClrMethod(object target, MethodBase[] methods, string name) { this.target = target; this.methods = methods; this.name = name; }
		internal object Invoke(object[] args) { return Binder.InvokeBest(methods, target, args); }
		public override string ToString() { return "function " + name + "() {\n    [native code]\n}"; }
	}

	internal static class Binder
	{

		// Static members of a type (then the Type object's own members); instance members of an
		// object (then the static members of its type, as a stack frame's this offers them).
		static MemberInfo[] Members(object target, string name, out object self)
		{
			Type t = target as Type;
			const BindingFlags stat = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;
			MemberInfo[] m = t == null ? new MemberInfo[0] : t.GetMember(name, stat);
			self = m.Length > 0 ? null : target;
			if (m.Length == 0) m = target.GetType().GetMember(name, BindingFlags.Public | BindingFlags.Instance);
			if (m.Length == 0 && t == null) m = target.GetType().GetMember(name, stat);
			return m;
		}

		internal static object GetMember(object target, string name)
		{
			if (Convert.IsNullish(target)) throw new JScriptException("'" + Convert.ToString(target, true) + "' is null or not an object");
			if (target is JSObject) return ((JSObject)target).Get(name);
			if (target is string && ScriptHost.IsStringMember(name)) return VsaEngine.CreateEngine().Host.StringMember((string)target, name);
			object self;
			MemberInfo[] m = Members(target, name, out self);
			if (m.Length == 0) return Missing.Value;
			MemberInfo first = m[0];
			if (first is FieldInfo) return ((FieldInfo)first).GetValue(self);
			if (first is Type) return first;
			PropertyInfo p = m.OfType<PropertyInfo>().FirstOrDefault(x => x.GetIndexParameters().Length == 0);
			if (p != null) return Unwrap(() => p.GetValue(self, null));
			MethodBase[] methods = m.OfType<MethodInfo>().Where(x => !x.IsGenericMethodDefinition).ToArray();
			return methods.Length > 0 ? new ClrMethod(self, methods, name) : Missing.Value;
		}

		internal static void SetMember(object target, string name, object value)
		{
			if (Convert.IsNullish(target)) throw new JScriptException("'" + Convert.ToString(target, true) + "' is null or not an object");
			if (target is JSObject) { ((JSObject)target).Set(name, value); return; }
			object self;
			MemberInfo[] m = Members(target, name, out self);
			PropertyInfo p = m.OfType<PropertyInfo>().FirstOrDefault(x => x.GetIndexParameters().Length == 0 && x.CanWrite);
			FieldInfo f = m.OfType<FieldInfo>().FirstOrDefault();
			if (p != null) Unwrap(() => { p.SetValue(self, ConvertTo(value, p.PropertyType), null); return null; });
			else if (f != null && !f.IsInitOnly && !f.IsLiteral) f.SetValue(self, ConvertTo(value, f.FieldType));
			else throw new JScriptException("Object doesn't support this property or method: " + name);
		}

		internal static object InvokeMember(object target, string name, object[] args)
		{
			if (Convert.IsNullish(target)) throw new JScriptException("'" + Convert.ToString(target, true) + "' is null or not an object");
			if (!(target is JSObject) && !(target is string && ScriptHost.IsStringMember(name)))
			{
				object self;
				MethodBase[] methods = Members(target, name, out self).OfType<MethodInfo>().Where(x => !x.IsGenericMethodDefinition).ToArray();
				if (methods.Length > 0) return InvokeBest(methods, self, args);
			}
			object v = GetMember(target, name);
			if (v is Missing) throw new JScriptException("Object doesn't support this property or method: " + name);
			return CallFunction(v, target, args);
		}

		// Calls a function value; calling a value that is not a function indexes it, as Controls(i).
		internal static object CallFunction(object fn, object thisob, object[] args)
		{
			if (fn is JSObject && ((JSObject)fn).IsCallable) return ((JSObject)fn).Invoke(thisob, args);
			if (fn is ClrMethod) return ((ClrMethod)fn).Invoke(args);
			if (fn is Delegate) return InvokeBest(new MethodBase[] { fn.GetType().GetMethod("Invoke") }, fn, args);
			if (fn is Type && args.Length == 1) return ConvertTo(args[0], (Type)fn);
			if (args.Length > 0 && !Convert.IsNullish(fn)) return Index(fn, args);
			throw new JScriptException("Function expected");
		}

		internal static object Construct(object fn, object[] args)
		{
			if (fn is JSObject && ((JSObject)fn).IsCallable) return ((JSObject)fn).Construct(args);
			Type t = fn as Type;
			if (t == null) throw new JScriptException("Object doesn't support this action");
			if (t.IsValueType && args.Length == 0) return Activator.CreateInstance(t);
			return InvokeBest(t.GetConstructors(), null, args);
		}

		static PropertyInfo[] Indexers(Type t)
		{
			return t.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.GetIndexParameters().Length > 0).ToArray();
		}

		internal static object Index(object target, object[] args)
		{
			if (target is JSObject) return ((JSObject)target).Get(Convert.ToString(args[0], true));
			if (target is string) return ((string)target)[Convert.ToInt32(args[0])].ToString();
			if (target is Array) return ((Array)target).GetValue(args.Select(a => (long)Convert.ToNumber(a)).ToArray());
			if (target is Type) return CallFunction(target, null, args);
			MethodBase[] getters = Indexers(target.GetType()).Select(p => p.GetGetMethod()).Where(g => g != null).ToArray();
			if (getters.Length == 0) throw new JScriptException("Object doesn't support this property or method");
			return InvokeBest(getters, target, args);
		}

		internal static void SetIndex(object target, object[] args, object value)
		{
			if (target is JSObject) { ((JSObject)target).Set(Convert.ToString(args[0], true), value); return; }
			if (target is Array) { Array a = (Array)target; a.SetValue(ConvertTo(value, a.GetType().GetElementType()), args.Select(x => (long)Convert.ToNumber(x)).ToArray()); return; }
			MethodBase[] setters = Indexers(target.GetType()).Select(p => p.GetSetMethod()).Where(g => g != null).ToArray();
			if (setters.Length == 0) throw new JScriptException("Object doesn't support this property or method");
			InvokeBest(setters, target, args.Concat(new[] { value }).ToArray());
		}

		static object Unwrap(Func<object> f)
		{
			try { return f(); }
			catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
		}

		// Picks the overload whose parameters take the arguments at the lowest conversion cost.
		internal static object InvokeBest(MethodBase[] candidates, object target, object[] args)
		{
			MethodBase best = null; int bestCost = int.MaxValue;
			foreach (MethodBase m in candidates)
			{
				int c = Cost(m.GetParameters(), args);
				if (c >= 0 && c < bestCost) { best = m; bestCost = c; }
			}
			if (best == null) throw new JScriptException("Wrong number of arguments or invalid property assignment: " + candidates[0].Name);
			object[] conv = ConvertArgs(best.GetParameters(), args);
			if (best is ConstructorInfo) return Unwrap(() => ((ConstructorInfo)best).Invoke(conv));
			if (target is Delegate) return Unwrap(() => ((Delegate)target).DynamicInvoke(conv));
			return Unwrap(() => best.Invoke(best.IsStatic ? null : target, conv));
		}

		static bool IsParams(ParameterInfo p) { return p.ParameterType.IsArray && p.IsDefined(typeof(ParamArrayAttribute), false); }

		static int Cost(ParameterInfo[] ps, object[] args)
		{
			int n = ps.Length, cost = 0;
			bool spread = n > 0 && IsParams(ps[n - 1]) && !(args.Length == n && args[n - 1] is Array);
			int fixedCount = spread ? n - 1 : n;
			if (args.Length > fixedCount && !spread) return -1;
			for (int i = 0; i < fixedCount; i++)
			{
				if (i >= args.Length) { cost += ps[i].IsOptional ? 1 : 10; continue; }
				int c = Cost(args[i], ps[i].ParameterType);
				if (c < 0) return -1;
				cost += c;
			}
			if (spread)
			{
				cost += 6;
				for (int i = fixedCount; i < args.Length; i++) { int c = Cost(args[i], ps[n - 1].ParameterType.GetElementType()); if (c < 0) return -1; cost += c; }
			}
			return cost;
		}

		static object[] ConvertArgs(ParameterInfo[] ps, object[] args)
		{
			int n = ps.Length;
			bool spread = n > 0 && IsParams(ps[n - 1]) && !(args.Length == n && args[n - 1] is Array);
			int fixedCount = spread ? n - 1 : n;
			object[] r = new object[n];
			for (int i = 0; i < fixedCount; i++)
			{
				Type t = ps[i].ParameterType.IsByRef ? ps[i].ParameterType.GetElementType() : ps[i].ParameterType;
				if (i < args.Length) r[i] = ConvertTo(args[i], t);
				else if (ps[i].IsOptional) r[i] = ps[i].DefaultValue is DBNull ? Missing.Value : ps[i].DefaultValue;
				else r[i] = t == typeof(object) ? Undefined.Value : t.IsValueType ? Activator.CreateInstance(t) : null;
			}
			if (spread)
			{
				Type et = ps[n - 1].ParameterType.GetElementType();
				Array a = Array.CreateInstance(et, Math.Max(0, args.Length - fixedCount));
				for (int i = fixedCount; i < args.Length; i++) a.SetValue(ConvertTo(args[i], et), i - fixedCount);
				r[n - 1] = a;
			}
			return r;
		}

		static bool IsNumericType(Type t)
		{
			switch (Type.GetTypeCode(t))
			{
				case TypeCode.SByte: case TypeCode.Byte: case TypeCode.Int16: case TypeCode.UInt16: case TypeCode.Int32: case TypeCode.UInt32:
				case TypeCode.Int64: case TypeCode.UInt64: case TypeCode.Single: case TypeCode.Double: case TypeCode.Decimal: return !t.IsEnum;
			}
			return false;
		}

		static bool IsCallable(object v) { return v is ClrMethod || v is Delegate || (v is JSObject && ((JSObject)v).IsCallable); }

		// Cost of passing v for a parameter of type t; -1 when it cannot be passed.
		static int Cost(object v, Type t)
		{
			if (t.IsByRef) t = t.GetElementType();
			Type nt = Nullable.GetUnderlyingType(t);
			if (nt != null) return Convert.IsNullish(v) ? 1 : Cost(v, nt);
			if (Convert.IsUndefined(v)) return t == typeof(object) ? 0 : t.IsValueType ? 8 : 4;
			if (v == null || v is DBNull) return t.IsValueType ? (v is DBNull && t == typeof(DBNull) ? 0 : -1) : 1;
			if (t.IsInstanceOfType(v)) return v.GetType() == t ? 0 : t == typeof(object) ? 5 : 2;
			if (t == typeof(object)) return 5;
			if (typeof(Delegate).IsAssignableFrom(t)) return IsCallable(v) ? 3 : -1;
			bool num = Convert.IsNumber(v) || v is bool;
			if (IsNumericType(t)) return num ? (v is double && t != typeof(double) ? 3 : 2) : v is string ? 14 : -1;
			if (t.IsEnum) return num ? 4 : v is string ? 8 : -1;
			if (t == typeof(string)) return Convert.IsString(v) ? 1 : num ? 12 : v is JSObject ? 12 : 20;
			if (t == typeof(char)) return v is string && ((string)v).Length == 1 ? 3 : num ? 15 : -1;
			if (t == typeof(bool)) return num ? 10 : 14;
			if (t == typeof(DateTime)) return (v is JSObject && ((JSObject)v).AsDate() != null) ? 3 : v is string ? 14 : -1;
			if (t.IsArray) return v is ArrayObject ? 4 : -1;
			return -1;
		}

		internal static object ConvertTo(object v, Type t)
		{
			if (t.IsByRef) t = t.GetElementType();
			if (t == typeof(object)) return v;
			Type nt = Nullable.GetUnderlyingType(t);
			if (nt != null) return Convert.IsNullish(v) ? null : ConvertTo(v, nt);
			if (Convert.IsNullish(v)) return t.IsValueType ? Activator.CreateInstance(t) : t == typeof(string) && Convert.IsUndefined(v) ? null : t.IsInstanceOfType(v) ? v : null;
			if (t.IsInstanceOfType(v)) return v;
			if (t == typeof(string)) return Convert.ToString(v, true);
			if (t.IsEnum) return v is string ? Enum.Parse(t, (string)v, true) : Enum.ToObject(t, (long)Convert.ToNumber(v));
			if (t == typeof(bool)) return Convert.ToBoolean(v);
			if (t == typeof(char)) return Convert.IsString(v) ? v.ToString()[0] : (char)Convert.ToNumber(v);
			if (t == typeof(DateTime)) return Convert.ToDateTime(v);
			if (IsNumericType(t)) return Convert.Coerce2(v, Type.GetTypeCode(t), true);
			if (typeof(Delegate).IsAssignableFrom(t) && IsCallable(v)) return MakeDelegate(v, t);
			if (t.IsArray && v is ArrayObject)
			{
				ArrayObject ao = (ArrayObject)v;
				Array a = Array.CreateInstance(t.GetElementType(), (int)Convert.ToNumber(ao.length));
				for (int i = 0; i < a.Length; i++) a.SetValue(ConvertTo(ao.Get(i.ToString()), t.GetElementType()), i);
				return a;
			}
			if (v is IConvertible && typeof(IConvertible).IsAssignableFrom(t)) return System.Convert.ChangeType(v, t);
			throw new JScriptException("Type mismatch: cannot convert " + v.GetType().Name + " to " + t.Name);
		}

		sealed class Thunk
		{
			readonly object fn;
			internal Thunk(object fn) { this.fn = fn; }
			public object Run(object[] args) { return CallFunction(fn, null, args); }
		}

		// Wraps a script function or method group as a delegate of type t (event handlers, callbacks).
		static Delegate MakeDelegate(object fn, Type t)
		{
			MethodInfo inv = t.GetMethod("Invoke");
			ParameterExpression[] ps = inv.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
			Expression body = Expression.Call(Expression.Constant(new Thunk(fn)), typeof(Thunk).GetMethod("Run"),
				Expression.NewArrayInit(typeof(object), ps.Select(p => (Expression)Expression.Convert(p, typeof(object)))));
			if (inv.ReturnType != typeof(void))
				body = Expression.Convert(Expression.Call(typeof(Binder).GetMethod("ConvertTo", BindingFlags.NonPublic | BindingFlags.Static), body, Expression.Constant(inv.ReturnType)), inv.ReturnType);
			return Expression.Lambda(t, body, ps).Compile();
		}
	}
}
