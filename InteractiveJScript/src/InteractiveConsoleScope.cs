using System;
using System.Reflection;

// The console's global variables, and the type library constants the COM listings read.
public class InteractiveConsoleScope
{
	public static object sTitle = "Interactive JScript";
	public static object sPrompt = ">";
	public static object sContinuePrompt = "_";
	public static object bLog = false;
	public static object sLog = "";
	public static object sHistory = "";
	public static object bPauseOutput = true;
	public static object bContinue = false;
	public static object bQuit = false;
	public static object sInput = "";
	public static object we = DBNull.Value;
	// The members doc looks up by name: public, instance and static.
	public static object iBindingFlags = (int)(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);

	// VARENUM
	public static object VT_VECTOR = 0x1000;
	public static object VT_ARRAY = 0x2000;
	public static object VT_BYREF = 0x4000;
	// TYPEFLAGS
	public static object TYPEFLAG_FHIDDEN = 0x10;
	public static object TYPEFLAG_FRESTRICTED = 0x200;
	// FUNCFLAGS
	public static object FUNCFLAG_FRESTRICTED = 0x1;
	public static object FUNCFLAG_FHIDDEN = 0x40;
	// VARFLAGS
	public static object VARFLAG_FHIDDEN = 0x40;
	public static object VARFLAG_FRESTRICTED = 0x80;
	// DESCKIND
	public static object DESCKIND_FUNCDESC = 1;
	public static object DESCKIND_VARDESC = 2;
	// TYPEKIND
	public static object TKIND_ENUM = 0;
	public static object TKIND_MODULE = 2;
	// InvokeKinds
	public static object INVOKE_FUNC = 1;
	public static object INVOKE_EVENTFUNC = 16;
}
