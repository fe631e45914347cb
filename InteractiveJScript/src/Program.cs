/*
 * Helpers for an interactive JScript console. output sends each message to an optional log file,
 * the InteractiveConsoleScope history, a speech COM component (via weSay) and the console, in
 * 20-line chunks with optional pauses. evalCatch evaluates expressions with exceptions swallowed,
 * wrap word-wraps text at 60 columns, and syntax rewrites "a b c" as "a = b c". Each helper has a
 * Get...Source method returning JScript source text for a function of the same name.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.JScript;

[Serializable()]
public partial class Program : INeedEngine
{
	/// <summary>
	/// NonSerialized keeps the engine out of the serialized state of this Serializable class.
	/// </summary>
	[NonSerialized()] 
	private Microsoft.JScript.Vsa.VsaEngine engine;

	public static void weInit()
	{
		// If the COM object cannot be created, the failure is reported through output instead of
		// thrown, and we keeps its previous value.
		try {
			// Initialize the objects 
			InteractiveConsoleScope.we = Activator.CreateInstance(Type.GetTypeFromProgID("WindowEyes.Application"));
		}
		catch (Exception) {
			output("Error!");
		}
	}

	public static void output(object sText)
	{
		string sString;
		try {
			// A null sText makes ToString throw, so null input prints nothing.
			sString = sText.ToString();
		}
		catch (Exception) {
			return;
		}
		// Only the first occurrence of the completion type name is removed.
		int iPos = sString.IndexOf("Microsoft.JScript.Completion", StringComparison.Ordinal);
		if (iPos >= 0) sString = sString.Remove(iPos, "Microsoft.JScript.Completion".Length);
		// The log gets CRLF line endings, while the history below gets a bare LF.
		if (Microsoft.JScript.Convert.ToBoolean(InteractiveConsoleScope.bLog, true)) File.AppendAllText(System.Convert.ToString(InteractiveConsoleScope.sLog), sString + "\r\n");
		InteractiveConsoleScope.sHistory += sString + "\n";
		// Splitting on '\n' leaves any '\r' at the end of each part, so CRLF input ends up as
		// "\r\r\n" per line; the regex below allows for this with \r*.
		string[] sParts = sString.Split('\n'); 

		// For example, 45 parts are sent as chunks starting at 0, 20 and 40, holding 20, 20 and 5
		// lines.
		for (int i = 0; i < sParts.Length; i += 20)
		{
			sString = "";
			for (int j = 0; j < 20 && j < sParts.Length - i; j++)
				sString += sParts[i + j] + "\r\n";

			// A line holding only "undefined" is blanked but kept as an empty line.
			sString = Regex.Replace(sString, "^undefined\r*$", "", RegexOptions.Multiline);
			weSay(sString);
			Console.WriteLine(sString);
			// Pauses only when more lines follow: with 45 parts, i=0 gives 20<44 and i=20 gives
			// 40<44, so it pauses twice; i=40 does not pause.
			if (Microsoft.JScript.Convert.ToBoolean(InteractiveConsoleScope.bPauseOutput, true) && i + 20 < sParts.Length - 1)
				pause();
		}
	}

	public static string GetWeInitSource()
	{
		return "static function weInit() {\r\ntry {\r\nwe = new ActiveXObject(\"WindowEyes.Application\");\r\n//output(\"Done!\");\r\n}\r\ncatch (x) {\r\noutput(\"Error!\");\r\n}\r\n}";
	}

	public static void weSay(object sText)
	{
		object oWE;
		try {
			// A fresh COM instance is made on every call. An unknown ProgID gives a null type, so
			// CreateInstance throws and the text is silently not spoken.
			oWE = Activator.CreateInstance(Type.GetTypeFromProgID("GWSpeak.Speak"));
			oWE.GetType().InvokeMember("SpeakString", BindingFlags.InvokeMethod, null, oWE, new object[] { sText });
		} catch (Exception) {
			return;
		}
		oWE = null;
	}

	public static string GetWeSaySource()
	{
		return "static function weSay(sText) {\r\n//if (we != null) we.Speak(sText);\r\n//return;\r\n\r\nvar oWE;\r\ntry {\r\noWE = new ActiveXObject(\"GWSpeak.Speak\");\r\noWE.SpeakString(sText);\r\n}\r\ncatch (x) {\r\nreturn;\r\n}\r\noWE = null;\r\n}";
	}

	[JSFunctionAttribute(JSFunctionAttributeEnum.HasStackFrame)]
	public static object evalCatch(object oExp)
	{
		try {
			// A new engine per call means variables do not persist between evaluations; any
			// exception returns null.
			return Eval.JScriptEvaluate(oExp, Microsoft.JScript.Vsa.VsaEngine.CreateEngine()); // returns any type.
		} catch (Exception) {
			return null;
		}
	}

	public static string GetEvalCatchSource()
	{
		return "static function evalCatch(oExp) {\r\ntry {\r\nreturn eval(oExp, \"unsafe\");\r\n}\r\ncatch (ex) {\r\n//return ex.Message;\r\nreturn undefined;\r\n}\r\n}";
	}

	public static object wrap(object sText)
	{
		// The line length plus the next word is checked against 60; a single word longer than 60
		// still gets its own unbroken line.
		double iMax = 60;
		string sLines = sText.ToString();
		// Only CRLF separates lines here. Every output line, including the last, ends with CRLF.
		string[] aLines = sLines.Split(new string[] { "\r\n" }, StringSplitOptions.None);
		string sReturn = "";
		for (int i = 0; i < aLines.Length; i++)
		{
			string sLine = aLines[i];
			if (sLine.Length > iMax) {
				string[] aWords = sLine.Split(' ');
				sLine = "";
				for (int j = 0; j < aWords.Length; j++)
				{
					string sWord = aWords[j];
					if (string.Concat(sLine, sWord).Length > iMax)
					{
						sReturn += sLine.TrimEnd() + "\r\n";
						sLine = sWord + " ";
					} else sLine = string.Concat(sLine, sWord) + " ";
				}
			}
			sReturn += sLine.TrimEnd() + "\r\n";
		}
		return sReturn;
	}

	public static string GetWrapSource()
	{
		return "static function wrap(sText) {\r\nvar iMax = 60;\r\nvar sLines = sText.ToString();\r\nvar aLines = sLines.split(\"\\r\\n\");\r\nvar sReturn = \"\";\r\nfor (var i = 0; i < aLines.length; i++) {\r\nvar sLine = aLines[i];\r\nif (sLine.length > iMax) {\r\nvar aWords = sLine.split(\" \");\r\nsLine = \"\";\r\nfor (var j = 0; j < aWords.length; j++) {\r\nvar sWord = aWords[j];\r\nif (sLine.concat(sWord).length > iMax) {\r\nsReturn += sLine.TrimEnd() + \"\\r\\n\";\r\nsLine = sWord + \" \";\r\n}\r\nelse sLine = sLine.concat(sWord) + \" \";\r\n}\r\n}\r\nsReturn += sLine.TrimEnd() + \"\\r\\n\";\r\n}\r\nreturn sReturn;\r\n}";
	}

	public static object syntax(object sText)
	{
		string sReturn = sText.ToString().Trim();
		if (sReturn.Length == 0)
		{
			return "";
		}

		// "Int32 System.String x" becomes "Int32 = System.String x ", then "Int32 = String x "
		// with the trailing space kept. A one-word input is returned without the System. removal.
		string[] aWords = sReturn.Split(' ');
		int jLength = aWords.Length;
		sReturn = aWords[0];
		if (jLength == 1)
			return sReturn;
		sReturn += " = ";
		for (int j = 1; j < jLength; j++)
			sReturn += aWords[j] + " ";
		sReturn = sReturn.Replace("System.", "");
		return sReturn;
	}

	public static string GetSyntaxSource()
	{
		return "static function syntax(sText) {\r\nvar sWords =sText.ToString().Trim();\r\nif (sWords.Length == 0) return \"\";\r\n\r\nvar aWords = sWords.Split(' ');\r\nvar jLength = aWords.Length;\r\nvar sReturn = aWords[0];\r\nif (jLength == 1) return sReturn\r\nsReturn += \" = \" ;\r\nfor (var j = 1; j < aWords.Length; j++) sReturn += aWords[j] + \" \";\r\nsReturn = sReturn.Replace(\"System.\", \"\");\r\nreturn sReturn\r\n}";
	}
}
