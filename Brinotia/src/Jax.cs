using System;
using Microsoft.JScript;
using Microsoft.JScript.Vsa;

namespace Brinotia
{
	/// <summary>
	/// JScript helpers that LbcForm and JaxWebBrowser call.
	/// </summary>
	public static class Jax
	{
		/// <summary>
		/// True for a JScript null: the CLR null or DBNull (which is what a compiled script's null is).
		/// </summary>
		public static bool JsIsNull(Object o) {
			return o == null || o is DBNull;
		}

		/// <summary>
		/// A JScript array of iCount copies of value, e.g. JsInitArray(false, 3) is [false, false, false].
		/// </summary>
		public static ArrayObject JsInitArray(Object value, Object iCount) {
			object[] aValues = new object[System.Convert.ToInt32(iCount)];
			for (int i = 0; i < aValues.Length; i++) aValues[i] = value;
			return VsaEngine.CreateEngineWithType(typeof(Jax).TypeHandle).GetOriginalArrayConstructor().ConstructArray(aValues);
		}
	}
}
