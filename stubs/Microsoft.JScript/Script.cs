// Stands in for the Microsoft.JScript runtime (not in Mono): script objects, arrays and functions
// as C# sees them, and the evaluation of JScript text, handed to Jint (one Jint engine per
// VsaEngine). Names in evaluated text resolve through the current stack frame (locals, then the
// members of its this object), then script globals, then imported namespaces and root namespaces.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Acornima.Ast;
using Jint;
using Jint.Native;
using Jint.Native.Object;
using Jint.Runtime;
using Jint.Runtime.Descriptors;
using Jint.Runtime.Interop;
using Microsoft.JScript.Vsa;

namespace Microsoft.JScript
{
	// A script object (or function, or array) held by C# code.
	public class JSObject : ScriptObject
	{
		internal readonly ObjectInstance value;
		internal JSObject(ObjectInstance value, VsaEngine engine) : base(engine) { this.value = value; }
		ScriptHost Host { get { return engine.Host; } }
		internal bool IsCallable { get { return value.IsCallable(); } }
		internal object Get(string name) { return Host.ToClr(value.Get(name)); }
		internal void Set(string name, object v) { value.Set(name, Host.ToJs(v), true); }
		internal object Primitive() { return Host.ToClr(TypeConverter.ToPrimitive(value, Jint.Runtime.Types.Empty)); }
		internal DateTime? AsDate() { return value is JsDate ? ((JsDate)value).ToDateTime() : (DateTime?)null; }
		internal string TypeOf() { return IsCallable ? "function" : "object"; }
		internal object Invoke(object thisob, object[] args) { return Host.ToClr(value.Call(Host.ToJs(thisob), Host.ToJs(args))); }
		internal object Construct(object[] args) { return Host.ToClr(Host.js.Construct(value, Host.ToJs(args))); }
		public override string ToString() { return TypeConverter.ToString(value); }
	}

	public class ArrayObject : JSObject
	{
		internal ArrayObject(ObjectInstance value, VsaEngine engine) : base(value, engine) { }
		public object length { get { return Get("length"); } set { Set("length", value); } }
		internal object[] Items() { return Enumerable.Range(0, (int)Convert.ToNumber(length)).Select(i => Get(i.ToString())).ToArray(); }
	}

	// A .NET object seen from script: members, indexers (obj[i], obj["key"]) and, for .NET arrays,
	// the script array methods.
	sealed class ClrProxy : ObjectInstance
	{
		internal readonly object target; readonly ScriptHost host;
		internal ClrProxy(ScriptHost host, object target) : base(host.js) { this.host = host; this.target = target; }

		bool Indexable { get { return target is Array || target is IList || target.GetType().GetDefaultMembers().OfType<PropertyInfo>().Any(); } }

		public override JsValue Get(JsValue property, JsValue receiver)
		{
			if (property.IsSymbol()) return Undefined;
			string k = property.ToString();
			object v = Binder.GetMember(target, k);
			if (!(v is Missing)) return host.ToJs(v);
			double n;
			if (k == "length" && target is ICollection) return ((ICollection)target).Count;
			if (Indexable && (double.TryParse(k, out n) || !(target is Array)))
				try { return host.ToJs(Binder.Index(target, new object[] { k.Length > 0 && char.IsDigit(k[0]) ? (object)n : k })); } catch (Exception) { }
			if (k == "toString" || k == "valueOf") return new ClrFunction(host.js, k, (t, a) => target.ToString(), 0, PropertyFlag.Configurable);
			return target is Array ? host.arrayProto.Get(property, receiver) : Undefined;
		}

		public override bool Set(JsValue property, JsValue value, JsValue receiver)
		{
			string k = property.ToString(); double n;
			object v = host.ToClr(value);
			if (double.TryParse(k, out n) && Indexable) Binder.SetIndex(target, new object[] { n }, v);
			else if (!(Binder.GetMember(target, k) is Missing) || !Indexable) Binder.SetMember(target, k, v);
			else Binder.SetIndex(target, new object[] { k }, v);
			return true;
		}

		public override bool HasProperty(JsValue property) { return !Get(property, this).IsUndefined(); }
		public override PropertyDescriptor GetOwnProperty(JsValue property)
		{
			JsValue v = Get(property, this);
			return v.IsUndefined() ? PropertyDescriptor.Undefined : new PropertyDescriptor(v, true, true, true);
		}
		public override List<JsValue> GetOwnPropertyKeys(Jint.Runtime.Types types = Jint.Runtime.Types.Empty | Jint.Runtime.Types.String | Jint.Runtime.Types.Symbol)
		{
			int n = target is ICollection && Indexable ? ((ICollection)target).Count : 0;
			return Enumerable.Range(0, n).Select(i => (JsValue)i.ToString()).ToList();
		}
		public override object ToObject() { return target; }
		public override string ToString() { return target.ToString(); }
	}

	// A namespace path (System, System.IO...) seen from script; members are types and namespaces.
	sealed class NamespaceProxy : ObjectInstance
	{
		readonly string path; readonly ScriptHost host;
		internal NamespaceProxy(ScriptHost host, string path) : base(host.js) { this.host = host; this.path = path; }
		public override JsValue Get(JsValue property, JsValue receiver)
		{
			if (property.IsSymbol()) return Undefined;
			object v = Types.Resolve(path + "." + property);
			return v == null ? Undefined : v is string ? new NamespaceProxy(host, (string)v) : host.ToJs(v);
		}
		public override bool HasProperty(JsValue property) { return !Get(property, this).IsUndefined(); }
		public override string ToString() { return path; }
	}

	// The scope object evaluated text runs in (with) while a stack frame is on top: the frame's
	// locals, then the members of its this object. It serves only while its evaluation runs.
	sealed class FrameScope : ObjectInstance
	{
		readonly StackFrame frame; readonly ScriptHost host; internal bool active = true;
		internal FrameScope(ScriptHost host, StackFrame frame) : base(host.js) { this.host = host; this.frame = frame; }

		bool Lookup(JsValue property, out object v)
		{
			v = null;
			if (!active || property.IsSymbol()) return false;
			string k = property.ToString();
			if (k == ScriptHost.ThisName) { v = frame.thisObject; return true; }
			JSLocalField f = frame.Field(k);
			if (f != null) { v = frame.localVars[f.slotNumber]; return true; }
			if (frame.thisObject == null) return false;
			v = Binder.GetMember(frame.thisObject, k);
			return !(v is Missing);
		}
		public override JsValue Get(JsValue property, JsValue receiver) { object v; return Lookup(property, out v) ? host.ToJs(v) : Undefined; }
		public override bool HasProperty(JsValue property) { object v; return Lookup(property, out v); }
		public override bool Set(JsValue property, JsValue value, JsValue receiver)
		{
			JSLocalField f = frame.Field(property.ToString());
			if (f != null) frame.localVars[f.slotNumber] = host.ToClr(value);
			else Binder.SetMember(frame.thisObject, property.ToString(), host.ToClr(value));
			return true;
		}
	}

	sealed class ImportResolver : IReferenceResolver
	{
		readonly ScriptHost host;
		internal ImportResolver(ScriptHost host) { this.host = host; }
		public bool TryUnresolvableReference(Engine engine, Reference reference, out JsValue value)
		{
			object v = host.LookupImport(reference.ReferencedName.ToString());
			value = v == null ? JsValue.Undefined : v is string ? new NamespaceProxy(host, (string)v) : host.ToJs(v);
			return v != null;
		}
		public bool TryPropertyReference(Engine engine, Reference reference, ref JsValue value) { return false; }
		public bool TryGetCallable(Engine engine, object callee, out JsValue value) { value = null; return false; }
		public bool CheckCoercible(JsValue value) { return false; }
	}

	internal sealed class ScriptHost
	{
		internal const string ThisName = "__this__";
		internal readonly Engine js;
		internal readonly ObjectInstance arrayProto, stringProto;
		readonly VsaEngine vsa;
		readonly ConditionalWeakTable<object, ClrProxy> proxies = new ConditionalWeakTable<object, ClrProxy>();
		readonly ConditionalWeakTable<ObjectInstance, JSObject> wrappers = new ConditionalWeakTable<ObjectInstance, JSObject>();
		readonly ConditionalWeakTable<ObjectInstance, object> backing = new ConditionalWeakTable<ObjectInstance, object>();
		readonly Dictionary<Type, JsValue> typeProxies = new Dictionary<Type, JsValue>();
		readonly JsValue makeType;
		readonly HashSet<string> stringMembers;

		internal ScriptHost(VsaEngine vsa)
		{
			this.vsa = vsa;
			js = new Engine(o => { o.CatchClrExceptions(); o.RetainFunctionSourceText(true); o.SetReferencesResolver(new ImportResolver(this)); });
			Func<Func<JsValue[], object>, ClrFunction> fn = f => new ClrFunction(js, "", (t, a) => ToJs(f(a)), 0, PropertyFlag.Configurable);
			js.SetValue("print", fn(a => { Console.Out.WriteLine(Convert.ToString(a.Length > 0 ? ToClr(a[0]) : "", true)); return Undefined.Value; }));
			js.SetValue("__create", fn(a => Microsoft.VisualBasic.Interaction.CreateObject(a[0].ToString(), "")));
			js.SetValue("__netcall", fn(a => Binder.InvokeMember(ToClr(a[0]), a[1].ToString(), ((ArrayObject)ToClr(a[2])).Items())));
			js.Execute(@"
function ActiveXObject(id) { return __create(id); }
Object.defineProperty(Error.prototype, 'description', { get: function () { return this.message; }, configurable: true });
Object.defineProperty(Error.prototype, 'Message', { get: function () { return this.message; }, configurable: true });
Object.defineProperty(String.prototype, 'Length', { get: function () { return this.length; }, configurable: true });
var __netMembers = function (proto, conv, names) {
	names.forEach(function (n) { if (!(n in proto)) Object.defineProperty(proto, n, { value: function () {
		return __netcall(conv(this), n, Array.prototype.slice.call(arguments)); }, writable: true, configurable: true }); });
};
var __type = function (t, get, set, call, make) {
	return new Proxy(function () {}, {
		get: function (o, k) { return typeof k === 'symbol' ? undefined : get(t, k); },
		set: function (o, k, v) { set(t, k, v); return true; },
		has: function (o, k) { return typeof k !== 'symbol' && get(t, k) !== undefined; },
		apply: function (o, self, args) { return call(t, args); },
		construct: function (o, args) { return make(t, args); } });
};");
			makeType = js.GetValue("__type");
			arrayProto = js.Evaluate("Array.prototype").AsObject();
			stringProto = js.Evaluate("String.prototype").AsObject();
			stringMembers = new HashSet<string>(js.Evaluate("Object.getOwnPropertyNames(String.prototype).concat(['length'])").AsArray().Select(v => v.ToString()));
			Func<Type, JsValue> names = t => new JsArray(js, t.GetMethods(BindingFlags.Public | BindingFlags.Instance).Select(m => (JsValue)m.Name).Distinct().ToArray());
			js.Invoke("__netMembers", js.Evaluate("String.prototype"), js.Evaluate("String"), names(typeof(string)));
			js.Invoke("__netMembers", js.Evaluate("Number.prototype"), js.Evaluate("Number"), names(typeof(double)));
			JsValue stringType = ToJs(typeof(string));
			js.Invoke("__netMembers", js.Evaluate("String"), new ClrFunction(js, "", (t, a) => stringType, 0, PropertyFlag.Configurable),
				new JsArray(js, typeof(string).GetMethods(BindingFlags.Public | BindingFlags.Static).Select(m => (JsValue)m.Name).Distinct().ToArray()));
		}

		internal static ScriptHost Shared { get { return VsaEngine.CreateEngine().Host; } }
		internal static bool IsStringMember(string name) { return Shared.stringMembers.Contains(name); }
		internal object StringMember(string s, string name)
		{
			return name == "length" ? (object)s.Length : ToClr(stringProto.Get(name));
		}

		internal JSObject NewObject() { return (JSObject)ToClr(new JsObject(js)); }
		internal ArrayObject NewArray(object[] items) { return (ArrayObject)ToClr(new JsArray(js, ToJs(items))); }

		internal object LookupGlobal(string name)
		{
			return js.Global.HasProperty(name) ? ToClr(js.Global.Get(name)) : Missing.Value;
		}
		internal object LookupName(string name)
		{
			object v = LookupGlobal(name);
			return v is Missing ? LookupImport(name) ?? Missing.Value : v;
		}
		// A type of an imported namespace, or a root namespace (its name as a string), or null.
		internal object LookupImport(string name)
		{
			foreach (string ns in vsa.imports) { Type t = Types.Resolve(ns + "." + name) as Type; if (t != null) return t; }
			return Types.Resolve(name);
		}

		internal JsValue[] ToJs(object[] args) { return args.Select(ToJs).ToArray(); }
		internal JsValue ToJs(object o)
		{
			if (o == null || o is DBNull) return JsValue.Null;
			if (Convert.IsUndefined(o)) return JsValue.Undefined;
			if (o is JsValue) return (JsValue)o;
			if (o is JSObject) return ((JSObject)o).value;
			if (o is GlobalScope) return js.Global;
			if (o is string || o is char) return new JsString(o.ToString());
			if (o is bool) return (bool)o ? JsBoolean.True : JsBoolean.False;
			if (Convert.IsNumber(o)) return new JsNumber(Convert.ToNumber(o));
			if (o is Type) return TypeProxy((Type)o);
			if (o is ClrMethod || o is Delegate)
			{
				ClrFunction f = new ClrFunction(js, o is ClrMethod ? ((ClrMethod)o).name : "", (t, a) => ToJs(Binder.CallFunction(o, null, a.Select(ToClr).ToArray())), 0, PropertyFlag.Configurable);
				backing.Add(f, o);
				return f;
			}
			return o.GetType().IsValueType ? new ClrProxy(this, o) : proxies.GetValue(o, x => new ClrProxy(this, x));
		}

		JsValue TypeProxy(Type t)
		{
			JsValue p;
			if (typeProxies.TryGetValue(t, out p)) return p;
			Func<Func<Type, JsValue[], object>, ClrFunction> fn = f => new ClrFunction(js, "", (th, a) => ToJs(f((Type)ToClr(a[0]), a)), 0, PropertyFlag.Configurable);
			p = js.Invoke(makeType, new ClrProxy(this, t),
				fn((type, a) => Binder.GetMember(type, a[1].ToString()) is Missing ? Undefined.Value : Binder.GetMember(type, a[1].ToString())),
				fn((type, a) => { Binder.SetMember(type, a[1].ToString(), ToClr(a[2])); return null; }),
				fn((type, a) => Binder.CallFunction(type, null, ((ArrayObject)ToClr(a[1])).Items())),
				fn((type, a) => { object r = Binder.Construct(type, ((ArrayObject)ToClr(a[1])).Items()); return ToJs(r) as ObjectInstance ?? new ClrProxy(this, r); }));
			backing.Add(p.AsObject(), t);
			return typeProxies[t] = p;
		}

		internal object ToClr(JsValue v)
		{
			if (v == null || v.IsUndefined()) return Undefined.Value;
			if (v.IsNull()) return null;
			if (v.IsString()) return v.ToString();
			if (v.IsBoolean()) return v.AsBoolean();
			if (v.IsNumber()) return v.AsNumber();
			if (v is ClrProxy) return ((ClrProxy)v).target;
			ObjectInstance o = v.AsObject();
			object b;
			if (backing.TryGetValue(o, out b)) return b;
			return wrappers.GetValue(o, x => x is JsArray ? new ArrayObject(x, vsa) : new JSObject(x, vsa));
		}

		internal object Evaluate(string code)
		{
			StackFrame frame = vsa.ScriptObjectStackTop() as StackFrame;
			// JScript's import statement names a namespace for the rest of the engine's life.
			code = Regex.Replace(code, @"(?m)^[ \t]*import[ \t]+([\w.]+)[ \t]*;?[ \t\r]*$", m => { Import.JScriptImport(m.Groups[1].Value, vsa); return ""; });
			FrameScope scope = null;
			JsValue saved = js.Global.Get("__frame");
			try
			{
				if (frame != null)
				{
					// Syntax errors are reported against the code as given, not the with block around it.
					new Acornima.Parser().ParseScript(code);
					scope = new FrameScope(this, frame);
					js.Global.Set("__frame", scope);
					code = "with (__frame) {" + (frame.thisObject != null ? RewriteThis(code) : code) + "\n}";
				}
				return ToClr(js.Evaluate(code));
			}
			catch (JavaScriptException e) { throw new JScriptException(e.Message, ToClr(e.Error), e); }
			catch (Exception e) when (e is JintException || e is Acornima.ParseErrorException) { throw new JScriptException(e.Message, null, e); }
			finally
			{
				if (scope != null) { scope.active = false; js.Global.Set("__frame", saved); }
			}
		}

		// this in the frame's code (outside nested functions) stands for the frame's this object.
		static string RewriteThis(string code)
		{
			if (!code.Contains("this")) return code;
			List<int> at = new List<int>();
			try { FindThis(new Acornima.Parser().ParseScript(code), at); } catch (Exception) { return code; }
			foreach (int i in at.OrderByDescending(i => i)) code = code.Substring(0, i) + ThisName + code.Substring(i + 4);
			return code;
		}
		static void FindThis(Node n, List<int> at)
		{
			if (n is ThisExpression) at.Add(n.Start);
			if (n is FunctionDeclaration || n is FunctionExpression) return;
			foreach (Node c in n.ChildNodes) if (c != null) FindThis(c, at);
		}

		internal object ErrorValue(Exception e)
		{
			JScriptException je = e as JScriptException;
			if (je != null && je.value != null) return je.value;
			JavaScriptException jse = e as JavaScriptException;
			if (jse != null) return ToClr(jse.Error);
			return ToClr(js.Construct("Error", new JsValue[] { new JsString(e.Message) }));
		}
	}

	internal static class Types
	{
		static int assemblyCount;
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		static readonly HashSet<string> namespaces = new HashSet<string>();

		// Loads the assembly a namespace lives in: one of that name (or a prefix of it) from the
		// application folder or the framework.
		internal static void LoadNamespaceAssembly(string ns)
		{
			for (string n = ns; n.Length > 0; n = n.Contains(".") ? n.Substring(0, n.LastIndexOf('.')) : "")
			{
				bool found = false;
				try
				{
					foreach (string f in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, n + "*.dll"))
						if (Path.GetFileName(f).StartsWith(n + ".")) { Assembly.LoadFrom(f); found = true; }
				}
				catch (Exception) { }
				try { found |= Assembly.LoadWithPartialName(n) != null; } catch (Exception) { }
				if (found) return;
			}
		}

		// The public type of this full name, or the name itself when it is a namespace, or null.
		internal static object Resolve(string name)
		{
			lock (types)
			{
				Assembly[] all = AppDomain.CurrentDomain.GetAssemblies();
				if (all.Length != assemblyCount)
				{
					assemblyCount = all.Length;
					foreach (Assembly a in all)
					{
						Type[] ts;
						try { ts = a.GetExportedTypes(); } catch (Exception) { continue; }
						foreach (Type t in ts)
						{
							if (t.IsNested || t.FullName == null) continue;
							if (!types.ContainsKey(t.FullName)) types[t.FullName] = t;
							for (string ns = t.Namespace ?? ""; ns.Length > 0; ns = ns.Contains(".") ? ns.Substring(0, ns.LastIndexOf('.')) : "") namespaces.Add(ns);
						}
					}
				}
				Type r;
				if (types.TryGetValue(name, out r)) return r;
				return namespaces.Contains(name) ? name : null;
			}
		}
	}
}
