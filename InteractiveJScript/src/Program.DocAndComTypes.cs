/*
 * Documents .NET members from their XML comments, creates or attaches to COM objects, and turns
 * variant type codes into readable names. Each C# helper has a matching getter that returns
 * JScript source for a function with near-identical steps. WriteMemberDocs reads the shared
 * binding flags from InteractiveConsoleScope. getVarType reads that class's VT_BYREF, VT_ARRAY and
 * VT_VECTOR masks, and passes whatever code is left to getTypeName.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.VisualBasic;
using NetMatters;

public partial class Program
{

	public static void WriteMemberDocs(object o, object s)
	{
		try
		{
			Type t;
			// A Type argument shows up at runtime as System.RuntimeType, so o is documented as a
			// type itself; otherwise the docs would describe RuntimeType instead of the intended
			// type.
			if (o.GetType().ToString() == "System.RuntimeType") t = (Type)o;
			else t = o.GetType();
			// Convert.ToString turns a null s into an empty string, so a null name also lists
			// constructors.
			string sName = Convert.ToString(s);
			MemberInfo[] a;
			if (sName.Length == 0) a = t.GetConstructors();
			else a = t.GetMember(sName, (BindingFlags)Convert.ToInt32(InteractiveConsoleScope.iBindingFlags));
			for (int i = 0; i < a.Length; i++)
			{
				MemberInfo mi = a[i];
				string sText = new XmlComments(mi).ToString();
				// Rewrites each param tag as a new line with the parameter name and " = ". The
				// leading dot accepts either case, so both "param" and "Param" match.
				sText = Regex.Replace(sText, "\\<.aram .*?ame.*?\"(.*?)\".*?\\>", "\r\n$1 = ");
				// A see cref is reduced to its two-part type name; "T:System.String" first becomes
				// "System.String" and, after the later prefix strip, "String". Names with more
				// than two parts do not match.
				sText = Regex.Replace(sText, "\\<see .*?T\\:(\\w+\\.\\w+).*?\\>", "$1");
				sText = Regex.Replace(sText, "\\<.xception .*?T\\:(\\w+\\.\\w+).*?\\>", "\r\n$1 = ");
				sText = sText.Replace("<returns>", "<returns>\r\nReturns ");
				// These blocks are dropped with their contents before the general tag strip, which
				// would otherwise leave their inner text behind.
				sText = Regex.Replace(sText, "\\<filterpriority\\>.*?\\</filterpriority\\>", "");
				sText = Regex.Replace(sText, "\\<PermissionSet\\>.*?\\</PermissionSet\\>", "");
				sText = Regex.Replace(sText, "\\<.*?\\>", "");
				// Removes every "System." occurrence, including ones in the middle of names.
				sText = sText.Replace("System.", "");
				sText = Convert.ToString(wrap(sText));
				string sSyntax = Convert.ToString(syntax(mi));
				// Where the syntax text for a constructor contains "Void = .ctor", that text is
				// replaced by the type's short name.
				sSyntax = sSyntax.Replace("Void = .ctor", t.Name);
				sText = sSyntax + "\r\n" + sText;
				output(sText);
			}
		}
		catch (Exception ex)
		{
			// Any failure, such as a null o, is reported as a message instead of ending the
			// console session.
			output(ex.Message);
		}
	}

	public static string GetWriteMemberDocsScript()
	{
		// Same pipeline as WriteMemberDocs, except that s and iBindingFlags are used without
		// conversion.
		return "static function doc(o, s) {\r\ntry {\r\nvar t : Type;\r\n//output(o.GetType());\r\nif (o.GetType().ToString() == \"System.RuntimeType\") t = o;\r\nelse t = o.GetType();\r\n//output(t.GetType());\r\nvar a;\r\nif (s.length == 0) a = t.GetConstructors();\r\nelse a = t.GetMember(s, iBindingFlags);\r\nfor (var i = 0; i < a.length; i++) {\r\nvar mi = a[i];\r\nvar sText = new XmlComments(mi)\r\nsText = sText.ToString();\r\nsText = Regex.Replace(sText, \"\\\\<.aram .*?ame.*?\\\"(.*?)\\\".*?\\\\>\", \"\\r\\n$1 = \");\r\nsText = Regex.Replace(sText, \"\\\\<see .*?T\\\\:(\\\\w+\\\\.\\\\w+).*?\\\\>\", \"$1\");\r\nsText = Regex.Replace(sText, \"\\\\<.xception .*?T\\\\:(\\\\w+\\\\.\\\\w+).*?\\\\>\", \"\\r\\n$1 = \");\r\nsText = sText.Replace(\"<returns>\", \"<returns>\\r\\nReturns \");\r\nsText = Regex.Replace(sText, \"\\\\<filterpriority\\\\>.*?\\\\</filterpriority\\\\>\", \"\");\r\nsText = Regex.Replace(sText, \"\\\\<PermissionSet\\\\>.*?\\\\</PermissionSet\\\\>\", \"\");\r\nsText = Regex.Replace(sText, \"\\\\<.*?\\\\>\", \"\");\r\nsText = sText.Replace(\"System.\", \"\");\r\nsText = wrap(sText);\r\nvar sSyntax = syntax(mi);\r\nsSyntax = sSyntax.Replace(\"Void = .ctor\", t.Name);\r\nsText = sSyntax + \"\\r\\n\" + sText;\r\noutput(sText);\r\n}\r\n}\r\ncatch (ex) {\r\noutput(ex.Message);\r\n}\r\n}";
	}

	public static void pause()
	{
		weSay("Press any key to continue ...");
		Console.Write("Press any key to continue ...");
		Console.ReadKey();
		// The screen is cleared only after a key has been read.
		Console.Clear();
	}

	public static string GetWaitForKeyPressScript()
	{
		return "static function pause() {\r\nweSay(\"Press any key to continue ...\");\r\nConsole.Write(\"Press any key to continue ...\");\r\nConsole.ReadKey();\r\nConsole.Clear();\r\n}";
	}

	public static object comCreate(object sProgId)
	{
		// The argument is converted to a ProgID string before it is passed to CreateObject.
		return Interaction.CreateObject(Convert.ToString(sProgId));
	}

	public static string GetCreateComObjectScript()
	{
		return "static function comCreate(sProgId) {\r\nreturn Interaction.CreateObject(sProgId);\r\n}";
	}

	public static object comGet(object sProgId)
	{
		// A null argument stays null instead of becoming an empty string.
		return Interaction.GetObject(sProgId == null ? null : sProgId.ToString());
	}

	public static string GetGetComObjectScript()
	{
		return "static function comGet(sProgId) {\r\nreturn Interaction.GetObject(sProgId);\r\n}";
	}

	public static string getTypeName(object iType)
	{
		IConvertible number = iType as IConvertible;
		// Values that cannot be converted, such as arbitrary objects, yield null.
		if (number == null) return null;
		TypeCode code = number.GetTypeCode();
		// Only numeric type codes pass; a bool or the string "8" returns null.
		if (code < TypeCode.SByte || code > TypeCode.Decimal) return null;
		double value = number.ToDouble(CultureInfo.InvariantCulture);
		// Floating values are accepted only when they are whole: 8.0 gives "String", while 8.5
		// gives null.
		if (value != Math.Floor(value)) return null;
		switch ((long)value)
		{
			case 8192 :
				return "Array";
			case 11 :
				return "Boolean";
			case 8 :
				return "String";
			case 16384 :
				return "ByRef"  ;
			case 7 :
				return "Date";
			case 14 :
				return "Decimal";
			case 9 :
				return "Dispatch";
			case 0 :
				return "Empty";
			case 10 :
				return "Error";
			case 3 :
				return "Long";
			case 1 :
				return "Null";
			case 27 :
				return "SafeArray";
			case 19 :
				return "UnsignedLong";
			case 13 :
				return "Unknown";
			case 12 :
				return "Variant";
			case 4096 :
				return "Vector"  ;
			case 24 :
				return "Void";
			default :
				return null;
		}
	}

	public static string GetVarTypeCodeNameScript()
	{
		// Unlike getTypeName, this version has no numeric checks and no default case.
		return "static function getTypeName(iType) {\r\nswitch (iType) {\r\ncase 8192 :\r\nreturn \"Array\";\r\ncase 11 :\r\n//return \"BOOL\";\r\nreturn \"Boolean\";\r\ncase 8 :\r\n//return \"BSTR\";\r\nreturn \"String\";\r\ncase 16384 :\r\nreturn \"ByRef\"  ;\r\ncase 7 :\r\nreturn \"Date\";\r\ncase 14 :\r\nreturn \"Decimal\";\r\ncase 9 :\r\nreturn \"Dispatch\";\r\ncase 0 :\r\nreturn \"Empty\";\r\ncase 10 :\r\nreturn \"Error\";\r\ncase 3 :\r\n//return \"I4\";\r\nreturn \"Long\";\r\ncase 1 :\r\nreturn \"Null\";\r\ncase 27 :\r\nreturn \"SafeArray\";\r\ncase 19 :\r\n//return \"UI4\";\r\nreturn \"UnsignedLong\";\r\ncase 13 :\r\nreturn \"Unknown\";\r\ncase 12 :\r\nreturn \"Variant\";\r\ncase 4096 :\r\nreturn \"Vector\"  ;\r\ncase 24 :\r\nreturn \"Void\";\r\n}\r\n}";
	}

	public static object getVarType(object vtInfo)
	{
		string sText = "";
		// Dynamic access lets any object with VarType and TypeInfo members be passed. If VarType
		// is missing, the call throws outside the try block.
		dynamic info = vtInfo;
		object vtValue = info.VarType;
		int vt = Convert.ToInt32(vtValue);
		int vtByRef = Convert.ToInt32(InteractiveConsoleScope.VT_BYREF);
		int vtArray = Convert.ToInt32(InteractiveConsoleScope.VT_ARRAY);
		int vtVector = Convert.ToInt32(InteractiveConsoleScope.VT_VECTOR);
		// Flags are combined in order; a code with the by-ref and array bits and base "Long" reads
		// "ByRef Array of Long". The array label takes precedence over the vector label.
		if ((vt & vtByRef) != 0) sText += "ByRef ";
		if ((vt & vtArray) != 0)
		{
			sText += "Array of ";
		}
		else if ((vt & vtVector) != 0)
		{
			sText += "Fixed size array of ";
		}
		// The array, vector and ByRef bits are cleared, leaving the element type for getTypeName.
		int vtBase = vt & ~(vtArray | vtVector | vtByRef);
		if (vtBase != 0)
		{
			// getTypeName returns null for unmapped codes, and concatenating null adds nothing, so
			// such input leaves only the prefixes.
			sText += getTypeName(vtBase);
		}
		else
		{
			try
			{
				// A zero base code falls back to the type-info name, and any error there yields
				// the fixed fallback text.
				sText += Convert.ToString(info.TypeInfo.Name);
			}
			catch (Exception)
			{
				sText += "Unregistered External Type";
			}
		}
		return sText;
	}

	public static string GetVarTypeNameScript()
	{
		// The JScript version tests the flag bits by truthiness rather than comparing with zero.
		return "static function getVarType(vtInfo) {\r\nvar sText = \"\";\r\nvar vt = vtInfo.VarType;\r\nif (vt & VT_BYREF) sText += \"ByRef \";\r\nif (vt & VT_ARRAY) {\r\nsText += \"Array of \";\r\n}\r\nelse if (vt &VT_VECTOR) {\r\nsText += \"Fixed size array of \";\r\n}\r\n//output(\"vt \" +  vt);\r\nvar vtBase = vt & ~(VT_ARRAY | VT_VECTOR | VT_BYREF);\r\n//output(\"vtBase \" + vtBase);\r\nif (vtBase) {\r\n//output(\"variant \" + typeof(vtInfo.TypedVariant));\r\n//output(\"type \" + vtInfo.TypedVariant.GetType());\r\n//sText = sText + typeof(vtInfo.TypedVariant);\r\nsText += getTypeName(vtBase);\r\n}\r\nelse {\r\ntry {\r\nsText += vtInfo.TypeInfo.Name;\r\n}\r\ncatch (x) {\r\nsText += \"Unregistered External Type\";\r\n}\r\n}\r\nreturn sText;\r\n}";
	}

}
