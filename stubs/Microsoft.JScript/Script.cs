// Stands in for the Microsoft.JScript runtime (not in Mono): script objects, arrays and functions
// as C# sees them, and the evaluation of JScript text, handed to Jint.
using System;
using System.Collections.Generic;
using System.Reflection;
using Jint;
using Jint.Native;
using Jint.Native.Object;
using Microsoft.JScript.Vsa;

namespace Microsoft.JScript
{
	// A script object (or function, or array) held by C# code.
	public class JSObject : ScriptObject
	{
		internal readonly ObjectInstance value;
		internal JSObject(ObjectInstance value, VsaEngine engine) : base(engine) { this.value = value; }
		internal bool IsCallable { get { return value.IsCallable(); } }
		internal object Get(string name) { throw new NotImplementedException(); }
		internal void Set(string name, object v) { throw new NotImplementedException(); }
		internal object Primitive() { throw new NotImplementedException(); }
		internal DateTime? AsDate() { throw new NotImplementedException(); }
		internal string TypeOf() { return IsCallable ? "function" : "object"; }
		internal object Invoke(object thisob, object[] args) { throw new NotImplementedException(); }
		internal object Construct(object[] args) { throw new NotImplementedException(); }
	}

	public class ArrayObject : JSObject
	{
		internal ArrayObject(ObjectInstance value, VsaEngine engine) : base(value, engine) { }
		public object length { get { return Get("length"); } set { Set("length", value); } }
	}

	internal sealed class ScriptHost
	{
		readonly VsaEngine vsa;
		internal ScriptHost(VsaEngine vsa) { this.vsa = vsa; }
		internal static bool IsStringMember(string name) { throw new NotImplementedException(); }
		internal object StringMember(string s, string name) { throw new NotImplementedException(); }
		internal JSObject NewObject() { throw new NotImplementedException(); }
		internal ArrayObject NewArray(object[] items) { throw new NotImplementedException(); }
		internal object LookupGlobal(string name) { throw new NotImplementedException(); }
		internal object LookupName(string name) { throw new NotImplementedException(); }
		internal object Evaluate(string code) { throw new NotImplementedException(); }
		internal object ErrorValue(Exception e) { throw new NotImplementedException(); }
	}

	internal static class Types
	{
		internal static void LoadNamespaceAssembly(string ns) { }
	}
}
