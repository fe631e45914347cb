/*
 * Lists COM type information through the TLI type-library object, reached late-bound with
 * Interaction.CreateObject. objects walks every type in the library that owns the given object's
 * interface or class. It prints the visible type names and, when digging, hands each type to
 * ListComMembers. ListComMembers builds one text block per type: a header with the type name, then
 * one line per matching member, all sent to output. Both methods skip entries flagged hidden or
 * restricted and swallow any exception, so a failure just stops further printing. TypeNamesScript
 * and ComMembersScript return JScript source for the same two routines, and ListAllMembers prints
 * grouped member listings under headings.
 */
using System;
using Microsoft.JScript;
using Microsoft.VisualBasic;

public partial class Program : INeedEngine
{
	/// <summary>
	/// The sMatch filter applies to type names only when bDig is true; with bDig false every
	/// visible type name is printed and sMatch is ignored here.
	/// </summary>
	public static void objects(object o, object sMatch, object bDig)
	{
		dynamic oTLI = null;
		dynamic oRef = null;
		dynamic oLibrary = null;
		dynamic oTypes = null;
		dynamic oType = null;
		object iAttributes = null;
		double iType = 0;
		int iTypeCount = 0;
		object sText = "";

		try
		{
			// If the TLI object cannot be created, the exception reaches the outer catch and the
			// call ends silently.
			oTLI = Interaction.CreateObject("TLI.TLIApplication", "");
			oRef = System.DBNull.Value;

			try
			{
				// The interface lookup is tried first, and the class lookup is the fallback; if
				// both throw, the outer catch ends the call.
				oRef = oTLI.InterfaceInfoFromObject(o);
			}
			catch (Exception)
			{
				oRef = oTLI.ClassInfoFromObject(o);
			}

			// Parent is the containing type library, so the loop below covers every type in that
			// library, not only the type of o.
			oLibrary = oRef.Parent;
			oRef = System.DBNull.Value;
			oTypes = oLibrary.TypeInfos;
			// TLI collections are indexed from 1, so the loop runs from 1 to Count inclusive; a
			// Count of zero gives no iterations.
			iTypeCount = Microsoft.JScript.Convert.ToInt32((object)oTypes.Count);
			sText = "";
			for (iType = 1; iType <= iTypeCount; iType++)
			{
				oType = oTypes.Item(iType);
				iAttributes = oType.AttributeMask;
				// Any nonzero AND with either flag skips the type, so a mask with only the hidden
				// bit set is enough to hide it.
				if ((Microsoft.JScript.Convert.ToInt32(iAttributes) & Microsoft.JScript.Convert.ToInt32(InteractiveConsoleScope.TYPEFLAG_FHIDDEN)) != 0 || (Microsoft.JScript.Convert.ToInt32(iAttributes) & Microsoft.JScript.Convert.ToInt32(InteractiveConsoleScope.TYPEFLAG_FRESTRICTED)) != 0)
				{
					// Do nothing
				}
				else
				{
					sText = oType.Name;
					// Matching is case-insensitive: with sMatch "font" and bDig true, the name
					// "StdFont" lowers to "stdfont", contains "font" and is printed.
					if (!Microsoft.JScript.Convert.ToBoolean(bDig, true) || (Microsoft.JScript.Convert.ToString(sMatch, true).Length == 0 || Microsoft.JScript.Convert.ToString(sText, true).ToLower().IndexOf(Microsoft.JScript.Convert.ToString(sMatch, true).ToLower()) >= 0)) output(sText);
					// The type info itself is passed with bDig true, so ListComMembers uses it
					// directly instead of resolving it from a live object again.
					if (Microsoft.JScript.Convert.ToBoolean(bDig, true)) ListComMembers((object)oType, sMatch, true);
				}
			}
		}
		catch (Exception)
		{
		}
	}
	/// <summary>
	/// With bDig true, o must already be a TLI type info; with bDig false, o is a live object and
	/// is resolved to its interface or class info the same way objects does.
	/// </summary>
	public static void ListComMembers(object o, object sMatch, object bDig)
	{
		dynamic oTLI = null;
		dynamic oRef = null;
		dynamic oMembers = null;
		dynamic oMember = null;
		object iAttributes = null;
		object iDescKind = null;
		double iMember = 0;
		int iMemberCount = 0;
		string sText = "";
		bool bObjectSpoken = false;
		string sLine = "";
		dynamic oParams = null;
		object iParamCount = null;
		int iParam = 0;
		dynamic oParam = null;
		string sParams = "";
		string sType = null;
		object iTypeKind = null;
		object iInvokeKind = null;

		try
		{
			bObjectSpoken = false;
			oTLI = Interaction.CreateObject("TLI.TLIApplication", "");
			oRef = System.DBNull.Value;
			if (Microsoft.JScript.Convert.ToBoolean(bDig, true))
			{
				oRef = o;
			}
			else
			{
				try
				{
					oRef = oTLI.InterfaceInfoFromObject(o);
				}
				catch (Exception)
				{
					oRef = oTLI.ClassInfoFromObject(o);
				}
			}

			iTypeKind = oRef.TypeKind;
			oMembers = oRef.Members;
			iMemberCount = Microsoft.JScript.Convert.ToInt32((object)oMembers.Count);
			sText = "";
			for (iMember = 1; iMember <= iMemberCount; iMember++)
			{
				oMember = oMembers.Item(iMember);
				iAttributes = oMember.AttributeMask;
				iDescKind = oMember.DescKind;
				// The hidden and restricted checks depend on the member kind: function flags for
				// functions, variable flags for variables; any other kind is never skipped.
				if (Equality.JScriptEquals(iDescKind, InteractiveConsoleScope.DESCKIND_FUNCDESC) && ((Microsoft.JScript.Convert.ToInt32(iAttributes) & Microsoft.JScript.Convert.ToInt32(InteractiveConsoleScope.FUNCFLAG_FHIDDEN)) != 0 || (Microsoft.JScript.Convert.ToInt32(iAttributes) & Microsoft.JScript.Convert.ToInt32(InteractiveConsoleScope.FUNCFLAG_FRESTRICTED)) != 0))
				{
					// Do nothing
				}
				else if (Equality.JScriptEquals(iDescKind, InteractiveConsoleScope.DESCKIND_VARDESC) && ((Microsoft.JScript.Convert.ToInt32(iAttributes) & Microsoft.JScript.Convert.ToInt32(InteractiveConsoleScope.VARFLAG_FHIDDEN)) != 0 || (Microsoft.JScript.Convert.ToInt32(iAttributes) & Microsoft.JScript.Convert.ToInt32(InteractiveConsoleScope.VARFLAG_FRESTRICTED)) != 0))
				{
					// Do nothing
				}
				else
				{
					oParams = oMember.Parameters;
					iParamCount = oParams.Count;
					sParams = "";
					// Parameters are also indexed from 1, and the count is converted to a number
					// on each test of the loop.
					for (iParam = 1; iParam <= Microsoft.JScript.Convert.ToNumber(iParamCount); iParam++)
					{
						oParam = oParams.Item(iParam);
						if (iParam > 1) sParams = sParams + ", ";
						// If getVarType yields "Long" for an optional parameter Index with default
						// 0, the text becomes "Optional Long Index = 0", with ", " between
						// parameters.
						sType = Microsoft.JScript.Convert.ToString((object)getVarType((object)oParam.VarTypeInfo), true);
						if (Microsoft.JScript.Convert.ToBoolean((object)oParam.Optional, true)) sType = "Optional " + sType;
						sParams = sParams + sType + " ";
						sParams = sParams + Microsoft.JScript.Convert.ToString((object)oParam.Name, true);
						if (Microsoft.JScript.Convert.ToBoolean((object)oParam.Default, true)) sParams = sParams + " = " + Microsoft.JScript.Convert.ToString((object)oParam.DefaultValue.ToString(), true);
						oParam = System.DBNull.Value;
					}
					// Variables of modules and enums print as "Name = Value", which shows constant
					// and enum values rather than types.
					if (Equality.JScriptEquals(iDescKind, InteractiveConsoleScope.DESCKIND_VARDESC) && (Equality.JScriptEquals(iTypeKind, InteractiveConsoleScope.TKIND_MODULE) || Equality.JScriptEquals(iTypeKind, InteractiveConsoleScope.TKIND_ENUM)))
					{
						sLine = Microsoft.JScript.Convert.ToString((object)oMember.Name, true) + " = " + Microsoft.JScript.Convert.ToString((object)oMember.Value, true);
					}
					else
					{
						// Other members print as "ReturnType = Name(params)".
						sType = Microsoft.JScript.Convert.ToString((object)getVarType((object)oMember.ReturnType), true);
						sLine = sType + " = ";
						sLine = sLine + Microsoft.JScript.Convert.ToString((object)oMember.Name, true);
						if (sParams.Length > 0) sLine = sLine + "(" + sParams + ")";
						iInvokeKind = oMember.InvokeKind;
						// Parameterless functions and event functions still get "()", which keeps
						// them apart from property-like members with no parameters.
						if (sParams.Length == 0 && (Equality.JScriptEquals(iInvokeKind, InteractiveConsoleScope.INVOKE_EVENTFUNC) || Equality.JScriptEquals(iInvokeKind, InteractiveConsoleScope.INVOKE_FUNC))) sLine = sLine + "()";
					}

					// The filter tests the whole built line, so a match can come from the return
					// type, a parameter name or a value, not just the member name.
					if (Microsoft.JScript.Convert.ToString(sMatch, true).Length == 0 || sLine.ToLower().IndexOf(Microsoft.JScript.Convert.ToString(sMatch, true).ToLower()) >= 0)
					{
						// The type name header is added once, just before the first matching
						// member; if nothing matches, sText stays empty and the check at the end
						// prints nothing.
						if (!bObjectSpoken)
						{
							sText = sText + Microsoft.JScript.Convert.ToString((object)oRef.Name, true) + "\r\n";
							bObjectSpoken = true;
						}
						if (sLine.Trim().Length >= 0) sText = sText + sLine + "\r\n";
					}

					oParams = System.DBNull.Value;
					oMember = System.DBNull.Value;
				}
			}
			if (sText.Trim().Length > 0) output(sText);
			oMembers = System.DBNull.Value;
			oRef = System.DBNull.Value;
			oTLI = System.DBNull.Value;
		}
		catch (Exception)
		{
		}
	}
	public static string TypeNamesScript()
	{
		// The returned JScript calls com, which ComMembersScript defines. It also uses output,
		// getVarType, Interaction and the flag constants, so those names must resolve wherever
		// this text is evaluated.
		return (@"static function objects(o, sMatch, bDig) {
try {
var oTLI = Interaction.CreateObject(""TLI.TLIApplication"");
var oRef = null;
try {
oRef = oTLI.InterfaceInfoFromObject(o);
}
catch (x) {
oRef = oTLI.ClassInfoFromObject(o);
}
var oLibrary = oRef.Parent
oRef = null;
var oTypes = oLibrary.TypeInfos
var iTypeCount = oTypes.Count;
var sText = """";
for (var iType = 1; iType <= iTypeCount; iType++) {;
var oType = oTypes.Item(iType);
var iAttributes = oType.AttributeMask
if ((iAttributes & TYPEFLAG_FHIDDEN) || (iAttributes & TYPEFLAG_FRESTRICTED)) {
// Do nothing
}
else
{
var sText = oType.Name;
if (!bDig || ((sMatch.length == 0) || (sText.ToLower().IndexOf(sMatch.ToLower()) >= 0))) output(sText);
if (bDig) com(oType, sMatch, true);
}
}
}
catch (ex) {
}
}");
	}
	public static string ComMembersScript()
	{
		// This JScript mirrors ListComMembers line for line, including the filter, the header-once
		// rule and the "()" rule for parameterless functions.
		return (@"static function com(o, sMatch, bDig) {
try {
var bObjectSpoken = false;
var oTLI = Interaction.CreateObject(""TLI.TLIApplication"");
var oRef = null;
if (bDig) {
oRef = o;
}
else {
try {
oRef = oTLI.InterfaceInfoFromObject(o);
}
catch (x) {
oRef = oTLI.ClassInfoFromObject(o);
}
}

var iTypeKind = oRef.TypeKind;
var oMembers = oRef.Members;
var iMemberCount = oMembers.Count;
var sText = """";
for (var iMember = 1; iMember <= iMemberCount; iMember++) {;
var oMember = oMembers.Item(iMember);
var iAttributes = oMember.AttributeMask
var iDescKind = oMember.DescKind;
if ((iDescKind == DESCKIND_FUNCDESC) && ((iAttributes & FUNCFLAG_FHIDDEN) || (iAttributes & FUNCFLAG_FRESTRICTED))) {
// Do nothing
}
else if ((iDescKind == DESCKIND_VARDESC) && ((iAttributes & VARFLAG_FHIDDEN) || (iAttributes & VARFLAG_FRESTRICTED))) {
// Do nothing
}
//else if (sExcludeMembers.Index(oMember.Name) >= 0) {
// Do nothing
//}
else {
var oParams = oMember.Parameters;
var iParamCount = oParams.Count;
var sParams = """";
for (var iParam = 1; iParam <= iParamCount; iParam++) {;
var oParam = oParams.Item(iParam);
if (iParam > 1) sParams += "", "";
var sType = getVarType(oParam.VarTypeInfo);
if (oParam.Optional) sType = ""Optional "" + sType;
sParams += sType + "" "";
sParams += oParam.Name;
if (oParam.Default) sParams += "" = "" + oParam.DefaultValue.ToString();
oParam = null;
};
var sLine;
if ((iDescKind == DESCKIND_VARDESC) && ((iTypeKind == TKIND_MODULE) || (iTypeKind == TKIND_ENUM))) {
sLine = oMember.Name + "" = "" + oMember.Value;
}
else {
var sType = getVarType(oMember.ReturnType);
sLine = sType + "" = "";
sLine += oMember.Name;
if (sParams.length > 0) sLine += ""("" + sParams + "")"";
//if (sParams.length == 0 && iDescKind == DESCKIND_FUNCDESC) sLine += ""()"";
var iInvokeKind = oMember.InvokeKind
if ((sParams.length == 0) && ((iInvokeKind == INVOKE_EVENTFUNC) || (iInvokeKind == INVOKE_FUNC))) sLine += ""()"";
}

if ((sMatch.length == 0) || (sLine.ToLower().IndexOf(sMatch.ToLower()) >= 0)) {
if (!bObjectSpoken) {
sText += oRef.Name + ""\r\n"";
bObjectSpoken = true;
}
if (sLine.Trim().Length >= 0) sText += sLine + ""\r\n"";
}

oParams = null;
oMember = null;
}
}
// while (sText.IndexOf(""\r\n\r\n\r\n"") >= 0) sText = sText.Replace(sText, ""\r\n\r\n\r\n"", ""\r\n\r\n"");
if (sText.Trim().Length > 0) output(sText);
oMembers = null;
oRef = null;
oTLI = null;
//}
//catch (ex) {
//output(ex.Message);
//}
}
catch (ex) {
}
}");
	}
	/// <summary>
	/// Each group is printed under its heading in a fixed order: constructors, events, fields,
	/// methods, then properties. A blank line separates the groups, and none follows the last one.
	/// </summary>
	public static void ListAllMembers(object o)
	{
		output("constructors");
		constructors(o);
		output("");
		output("events");
		events(o);
		output("");
		output("fields");
		fields(o);
		output("");
		output("methods");
		methods(o);
		output("");
		output("properties");
		properties(o);
	}
}
