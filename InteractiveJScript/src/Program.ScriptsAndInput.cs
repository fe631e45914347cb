/*
 * Supplies JScript source text for console helper functions (methods, properties, fields, events,
 * input, output), plus a compiled C# input that behaves like the scripted one. The script bodies
 * rely on names defined elsewhere in the script scope: output, weSay, pause, sPrompt, bLog, sLog,
 * sHistory and bPauseOutput. The inspection helpers format reflection results and pass them to
 * output, which logs, records history, speaks and pages the text.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.JScript.Vsa;
using Microsoft.JScript;
using System.Security.Permissions;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using System.Reflection;

public partial class Program : INeedEngine
{
	/// <summary>
	/// If o's runtime type prints as "System.RuntimeType", o is taken as the Type itself, so both
	/// instances and types work. Each method's text is split on spaces: the first word (the return
	/// type) goes before " = " and the rest follows, so "Int32 GetHashCode()" becomes "Int32 =
	/// GetHashCode()" before every "System." prefix is removed.
	/// </summary>
	public static string GetMethodsScript() { return "static function methods(o) {\r\nvar t;\r\nif (o.GetType().ToString() == \"System.RuntimeType\") t = o;\r\nelse t = o.GetType();\r\nvar a = t.GetMethods();\r\nvar s = \"\";\r\nfor (var i = 0; i < a.length; i++) {\r\nvar sWords =a[i].ToString().Trim();\r\nif (sWords.Length == 0) continue;\r\nvar aWords = sWords.Split(' ');\r\nvar sWords = \"\";\r\nfor (var j = 1; j < aWords.Length; j++) sWords += aWords[j] + \" \";\r\ns += aWords[0].Trim() + \" = \" + sWords.Trim() + \"\\r\\n\";\r\n}\r\ns = s.Replace(\"System.\", \"\");\r\noutput(s);\r\n}"; }
	/// <summary>
	/// Same formatting as the methods helper applied to properties, except that an undefined string
	/// is also skipped.
	/// </summary>
	public static string GetPropertiesScript() { return "static function properties(o) {\r\nvar t;\r\nif (o.GetType().ToString() == \"System.RuntimeType\") t = o;\r\nelse t = o.GetType();\r\nvar a = t.GetProperties();\r\nvar s = \"\";\r\nfor (var i = 0; i < a.length; i++) {\r\nvar sWords =a[i].ToString().Trim();\r\nif (sWords == undefined || sWords.Length == 0) continue;\r\nvar aWords = sWords.Split(' ');\r\nvar sWords = \"\";\r\nfor (var j = 1; j < aWords.Length; j++) sWords += aWords[j] + \" \";\r\ns += aWords[0].Trim() + \" = \" + sWords.Trim() + \"\\r\\n\";\r\n}\r\ns = s.Replace(\"System.\", \"\");\r\noutput(s);\r\n}"; }
	/// <summary>
	/// Fields are listed as their raw ToString text, one per "\n"-ended line, without the
	/// return-type reshaping.
	/// </summary>
	public static string GetFieldsScript() { return "static function fields(o) {\r\nvar t;\r\nif (o.GetType().ToString() == \"System.RuntimeType\") t = o;\r\nelse t = o.GetType();\r\nvar a = t.GetFields();\r\nvar s = \"\";\r\nfor (var i = 0; i < a.length; i++) s += a[i].ToString() +  \"\\n\";\r\ns = s.Replace(\"System.\", \"\");\r\noutput(s);\r\n}"; }
	/// <summary>
	/// Like the fields helper but for events, and it additionally replaces any "Void .ctor" text
	/// with the type's simple name.
	/// </summary>
	public static string GetEventsScript() { return "static function events(o) {\r\nvar t;\r\nif (o.GetType().ToString() == \"System.RuntimeType\") t = o;\r\nelse t = o.GetType();\r\nvar a = t.GetEvents();\r\nvar s = \"\";\r\nfor (var i = 0; i < a.length; i++) s += a[i].ToString() +  \"\\n\";\r\ns = s.Replace(\"System.\", \"\");\r\ns = s.Replace(\"Void .ctor\", t.Name);\r\noutput(s);\r\n}"; }
	/// <summary>
	/// Writes the log line as prompt plus input, and only when bLog converts to true, so the log
	/// path in sLog is read only then.
	/// </summary>
	public static Object input() { Object sReturn, sText; sReturn = Console.ReadLine(); sText = String.Concat(Microsoft.JScript.Convert.ToString(InteractiveConsoleScope.sPrompt, true), Microsoft.JScript.Convert.ToString(sReturn, true)); if (Microsoft.JScript.Convert.ToBoolean(InteractiveConsoleScope.bLog, true)) { File.AppendAllText(Microsoft.JScript.Convert.ToString(InteractiveConsoleScope.sLog, true), (Microsoft.JScript.Convert.ToString(sText, true) + "\r\n")); }
	// History gets the same prompt-plus-input text, but the caller receives only the raw line that
	// was typed.
	InteractiveConsoleScope.sHistory = Plus.DoOp(Microsoft.JScript.Convert.ToString(InteractiveConsoleScope.sHistory, true), Microsoft.JScript.Convert.ToString(sText, true) + "\r\n"); return sReturn; }
	/// <summary>
	/// Script form of the C# input above, with the same order: read, log if enabled, append to
	/// history, return the raw line.
	/// </summary>
	public static string InputScript() { return "static function input() {\r\nvar sReturn = Console.ReadLine();\r\nvar sText = sPrompt.concat(sReturn);\r\nif (bLog) File.AppendAllText(sLog, sText + \"\\r\\n\");\r\nsHistory += sText + \"\\r\\n\";\r\nreturn sReturn;\r\n}"; }
	/// <summary>
	/// Values whose ToString throws are dropped silently. Log and history receive the whole text
	/// once, and only then is it split into pages of up to 20 lines, the last holding what remains.
	/// Each page has lines that are just "undefined" blanked, is spoken before being printed, and
	/// pauses only when bPauseOutput is set and more lines remain.
	/// </summary>
	public static string OutputScript() { return "static function output(sText) {\r\ntry {\r\nsText = sText.ToString();\r\n}\r\ncatch (ex) {\r\nreturn;\r\n}\r\nsText = sText.replace(\"Microsoft.JScript.Completion\", \"\");\r\nif (bLog) File.AppendAllText(sLog, sText + \"\\r\\n\");\r\nsHistory += sText + \"\\n\";\r\nvar aLines = sText.split(\"\\n\");\r\nvar iCount = aLines.length;\r\nvar iStart = 0;\r\nvar iLine = iStart;\r\nwhile (iLine < iCount) {\r\nsText = \"\";\r\nwhile ((iLine - iStart) < Math.min(20, iCount - iStart)) {\r\nsText += aLines[iLine] + \"\\r\\n\";\r\niLine++;\r\n}\r\nsText = Regex.Replace(sText, \"^undefined\\r*$\", \"\", RegexOptions.Multiline);\r\n//sText = sText.Replace(\"\\r\\nundefined\\r\\n\", \"\\r\\n\");\r\nweSay(sText);\r\nConsole.WriteLine(sText);\r\niStart = iLine;\r\nif (bPauseOutput && (iLine < iCount - 1)) pause();\r\n}\r\n\r\n}"; }
}
