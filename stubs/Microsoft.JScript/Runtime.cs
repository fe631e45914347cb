// Stands in for the Microsoft.JScript runtime (not in Mono): engine, scopes, stack frames, imports.
// Evaluation itself is handed to Jint (Script.cs).
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.JScript.Vsa;

namespace Microsoft.JScript.Vsa
{
	public class VsaEngine
	{
		static VsaEngine shared;
		internal readonly Stack<ScriptObject> scopes = new Stack<ScriptObject>();
		internal readonly List<string> imports = new List<string>();
		internal readonly GlobalScope global;
		ScriptHost host;

		VsaEngine() { global = new GlobalScope(null, this); scopes.Push(global); }

		// One engine serves the whole process, so every caller sees the same script globals.
		public static VsaEngine CreateEngine() { lock (typeof(VsaEngine)) return shared ?? (shared = new VsaEngine()); }
		public static VsaEngine CreateEngineWithType(RuntimeTypeHandle callingTypeHandle) { return CreateEngine(); }

		internal ScriptHost Host { get { return host ?? (host = new ScriptHost(this)); } }
		public ObjectConstructor GetOriginalObjectConstructor() { return new ObjectConstructor(this); }
		public ArrayConstructor GetOriginalArrayConstructor() { return new ArrayConstructor(this); }
		public GlobalScope GetGlobalScope() { return global; }
		public ScriptObject ScriptObjectStackTop() { return scopes.Peek(); }
		public void PushScriptObject(ScriptObject obj) { scopes.Push(obj); }
		public ScriptObject PopScriptObject() { return scopes.Count > 1 ? scopes.Pop() : scopes.Peek(); }
	}
}

namespace Microsoft.JScript
{
	public interface INeedEngine { VsaEngine GetEngine(); void SetEngine(VsaEngine engine); }

	public interface IActivationObject
	{
		// Missing.Value when the name is not found.
		object GetMemberValue(string name, int lexlevel);
		object GetDefaultThisObject();
	}

	public abstract class ScriptObject
	{
		public VsaEngine engine;
		protected ScriptObject(VsaEngine engine) { this.engine = engine; }
	}

	public class ObjectConstructor
	{
		readonly VsaEngine engine;
		internal ObjectConstructor(VsaEngine engine) { this.engine = engine; }
		public JSObject ConstructObject() { return engine.Host.NewObject(); }
	}

	public class ArrayConstructor
	{
		readonly VsaEngine engine;
		internal ArrayConstructor(VsaEngine engine) { this.engine = engine; }
		public ArrayObject ConstructArray(object[] args) { return engine.Host.NewArray(args); }
	}

	public class GlobalScope : ScriptObject, IActivationObject
	{
		internal readonly GlobalScope parent;
		public GlobalScope(GlobalScope parent, VsaEngine engine) : base(engine) { this.parent = parent; }
		public virtual object GetMemberValue(string name, int lexlevel) { return engine.Host.LookupGlobal(name); }
		public virtual object GetDefaultThisObject() { return this; }
		public object GetObject() { return this; }
	}

	public sealed class JSLocalField
	{
		public readonly string Name; public readonly Type FieldType; public readonly int slotNumber;
		public JSLocalField(string name, RuntimeTypeHandle handle, int slotNumber)
		{ Name = name; FieldType = Type.GetTypeFromHandle(handle); this.slotNumber = slotNumber; }
	}

	public sealed class StackFrame : ScriptObject, IActivationObject
	{
		public object[] localVars;
		internal readonly JSLocalField[] fields;
		internal readonly object thisObject;

		StackFrame(object thisob, JSLocalField[] fields, VsaEngine engine) : base(engine)
		{
			thisObject = thisob; this.fields = fields;
			localVars = new object[fields.Length];
			for (int i = 0; i < fields.Length; i++) localVars[fields[i].slotNumber] = Binding.Undefined;
		}

		public static void PushStackFrameForMethod(object thisob, JSLocalField[] locals, VsaEngine engine)
		{ engine.PushScriptObject(new StackFrame(thisob, locals, engine)); }

		internal JSLocalField Field(string name)
		{ foreach (JSLocalField f in fields) if (f.Name == name) return f; return null; }

		public object GetMemberValue(string name, int lexlevel)
		{
			JSLocalField f = Field(name);
			if (f != null) return localVars[f.slotNumber];
			object v = Binder.GetMember(thisObject, name);
			return v != Missing.Value ? v : engine.global.GetMemberValue(name, lexlevel);
		}
		public object GetDefaultThisObject() { return thisObject; }
	}

	public static class Binding
	{
		// The distinct JScript undefined value as C# sees it.
		public static readonly object Undefined = Microsoft.JScript.Undefined.Value;
		public static bool IsMissing(object value) { return value is Missing; }
	}

	public sealed class Undefined
	{
		public static readonly Undefined Value = new Undefined();
		Undefined() { }
		public override string ToString() { return "undefined"; }
	}

	public static class Import
	{
		public static void JScriptImport(string name, VsaEngine engine)
		{
			if (!engine.imports.Contains(name)) engine.imports.Add(name);
			Types.LoadNamespaceAssembly(name);
		}
	}

	public static class Eval
	{
		public static object JScriptEvaluate(object source, VsaEngine engine)
		{
			if (!(source is string)) return source;
			return engine.Host.Evaluate(source.ToString());
		}
	}

	public static class Try
	{
		// The error object a script catch clause would receive for this exception.
		public static object JScriptExceptionValue(object e, VsaEngine engine) { return engine.Host.ErrorValue(e as Exception); }
	}

	public static class ScriptStream
	{
		public static void WriteLine(string str) { Console.Out.WriteLine(str); }
		public static void Write(string str) { Console.Out.Write(str); }
	}

	public enum JSToken { Equal = 53, NotEqual = 54, StrictEqual = 55, StrictNotEqual = 56, GreaterThan = 57, LessThan = 58, LessThanEqual = 59, GreaterThanEqual = 60 }

	[Flags] public enum JSFunctionAttributeEnum { None = 0, HasArguments = 1, HasThisObject = 2, IsNested = 4, HasStackFrame = 8, HasVarArgs = 16, HasEngine = 32 }

	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor)]
	public class JSFunctionAttribute : Attribute
	{
		public readonly JSFunctionAttributeEnum attributeValue;
		public JSFunctionAttribute(JSFunctionAttributeEnum value) { attributeValue = value; }
	}
}
