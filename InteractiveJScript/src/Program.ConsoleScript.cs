/*
 * Supplies the JScript source of an interactive console's Main function as one string, and
 * implements INeedEngine so callers can get or replace the VsaEngine held in the engine field.
 * GetEngine creates that engine lazily on first use, and SetEngine overrides it. The script text
 * and the engine are separate here: nothing in this part of the class passes the string to the
 * engine. Construction does no work, so engine stays unset until one of the two interface methods
 * touches it.
 */
using Microsoft.JScript;
using Microsoft.JScript.Vsa;

public partial class
Program : INeedEngine {

/// <summary>
/// Returns the same text on every call, with each script line ending in CRLF so that line-sensitive
/// JScript features keep their line boundaries. Examples are statements without semicolons and the
/// trailing-comment braces. Within the script, the names sInput, bContinue, bQuit, sLog, sHistory,
/// output, input and weSay are used without being declared, so they must already exist wherever the
/// code is compiled.
/// </summary>
public static string
GetConsoleScript() {
// The script calls Lbc.Init and returns at once if Lbc.CodeFile is set. If a console window titled
// Interactive JScript already exists, it brings that window forward and returns. Otherwise it
// loops reading lines. A trimmed line ending in " _" is stored without those two characters, and
// the next line is appended after CRLF. The line is split on single spaces. For "com x Foo Bar",
// sParam1 is "x" and sRest is "x Foo Bar", which is cut to "Foo Bar". Unknown commands evaluate
// the whole input, and exit or quit ends the loop.
return("STAThreadAttribute()\r\n" +
"static function Main() {\r\n" +
"Lbc.Init()\r\n" +
"if (Lbc.CodeFile) return\r\n" +
"\r\n" +
"var h = Acc.FindWindow(\"ConsoleWindowClass\", \"Interactive JScript\");\r\n" +
"var i:Int32 = h\r\n" +
"\tif (i != 0) {\r\n" +
"Acc.Say('Activating')\r\n" +
"Acc.ForceWindow(h);\r\n" +
"Interaction.AppActivate(\"Interactive JScript\");\r\n" +
"return\r\n" +
"} // if h\r\n" +
"\r\n" +
"if (Acc.IsWinEyesActive()) weInit();\r\n" +
"\r\n" +
"Console.Title = sTitle;\r\n" +
"output(sTitle);\r\n" +
"output(\"Enter help for options\");\r\n" +
"\r\n" +
"while (true) {\r\n" +
"if (bContinue) {\r\n" +
"weSay(sContinuePrompt);\r\n" +
"Console.Write(sContinuePrompt);\r\n" +
"sInput += \"\\r\\n\" + input();\r\n" +
"}\r\n" +
"else {\r\n" +
"weSay(sPrompt);\r\n" +
"Console.Write(sPrompt);\r\n" +
"sInput = input();\r\n" +
"}\r\n" +
"\r\n" +
"sInput = sInput.replace(/(^\\s*)|(\\s*$)/g, \"\");\r\n" +
"\r\n" +
"if (sInput.slice(-2) == ' _') {\r\n" +
"sInput = sInput.substring(0,sInput.length-2)\r\n" +
"bContinue = true;\r\n" +
"continue;\r\n" +
"}\r\n" +
"else bContinue = false;\r\n" +
"\r\n" +
"var aInput = sInput.split(\" \");\r\n" +
"var sCommand = aInput[0];\r\n" +
"var sRest = \"\";\r\n" +
"var sParam1 = \"\";\r\n" +
"var sParam2 = \"\";\r\n" +
"var sParam3 = \"\";\r\n" +
"if (aInput.length > 1) {\r\n" +
"for (var i = 1; i < aInput.length; i++) { \r\n" +
"if (i > 1) sRest += \" \";\r\n" +
"sRest += aInput[i];\r\n" +
"\r\n" +
"if (i == 1) sParam1 = aInput[i];\r\n" +
"else if (i == 2) sParam2 = aInput[i];\r\n" +
"else if (i == 3) sParam3 = aInput[i];\r\n" +
"} // for\r\n" +
"} // if\r\n" +
"\r\n" +
"var oRest;\r\n" +
"if (/^(constructors|events|fields|methods|properties|net|dir)$/.test(sCommand)) {\r\n" +
"try {\r\n" +
"oRest = eval(sRest, \"unsafe\");\r\n" +
"} \r\n" +
"catch (ex) {\r\n" +
"output(ex.description);\r\n" +
"continue;\r\n" +
"}\r\n" +
"}\r\n" +
"\r\n" +
"switch (sCommand) {\r\n" +
"case \"weInit\" :\r\n" +
"weInit();\r\n" +
"break;\r\n" +
"case \"clear\" :\r\n" +
"Console.Clear();\r\n" +
"break;\r\n" +
"case \"clipboard\" :\r\n" +
"try {\r\n" +
"var sText = Clipboard.GetText();\r\n" +
"output(sText);\r\n" +
"output(eval(sText, \"unsafe\"));\r\n" +
"}\r\n" +
"catch(ex) {\r\n" +
"output(ex.Message);\r\n" +
"}\r\n" +
"break;\r\n" +
"case \"cls\" :\r\n" +
"Console.Clear();\r\n" +
"break;\r\n" +
"case \"pause\" :\r\n" +
"if (sRest == \"off\") {\r\n" +
"bPauseOutput = false;\r\n" +
"}\r\n" +
"else {\r\n" +
"bPauseOutput = true;\r\n" +
"}\r\n" +
"break;\r\n" +
"case \"com\" :\r\n" +
"var iLength = sParam1.Length\r\n" +
"sRest = sRest.Substring(iLength).Trim();\r\n" +
"var oParam1 = eval(sParam1, \"unsafe\");\r\n" +
"com(oParam1, sRest, false);\r\n" +
"break;\r\n" +
"case \"objects\" :\r\n" +
"var iLength = sParam1.Length\r\n" +
"sRest = sRest.Substring(iLength).Trim();\r\n" +
"var oParam1 = eval(sParam1, \"unsafe\");\r\n" +
"objects(oParam1, sRest, false);\r\n" +
"break;\r\n" +
"case \"lib\" :\r\n" +
"var iLength = sParam1.Length\r\n" +
"sRest = sRest.Substring(iLength).Trim();\r\n" +
"var oParam1 = eval(sParam1, \"unsafe\");\r\n" +
"objects(oParam1, sRest, true);\r\n" +
"break;\r\n" +
"case \"doc\" :\r\n" +
"//doc(eval(sParam1, \"unsafe\"), sParam2);\r\n" +
"doc(evalCatch(sParam1), sParam2);\r\n" +
"break;\r\n" +
"case \"dos\" :\r\n" +
"var sCommand = sRest;\r\n" +
"var process = new Process();\r\n" +
"process.StartInfo.UseShellExecute = false;\r\n" +
"process.StartInfo.RedirectStandardOutput = true;\r\n" +
"process.StartInfo.RedirectStandardError = true;\r\n" +
"process.StartInfo.CreateNoWindow = true;\r\n" +
"process.StartInfo.FileName = \"cmd.exe\";\r\n" +
"process.StartInfo.Arguments = \"/c \" + sCommand;\r\n" +
"\r\n" +
"try {\r\n" +
"process.Start();\r\n" +
"}\r\n" +
"catch (ex) {\r\n" +
"output(ex.Message);\r\n" +
"}\r\n" +
"\r\n" +
"var errorReader = process.StandardError.ReadToEndAsync();\r\n" +
"var sText = process.StandardOutput.ReadToEnd();\r\n" +
"output(errorReader.Result);\r\n" +
"output(sText);\r\n" +
"process.WaitForExit();\r\n" +
"process.Dispose();\r\n" +
"break;\r\n" +
"case \"exit\" :\r\n" +
"bQuit = true;\r\n" +
"break;\r\n" +
"case \"history\" :\r\n" +
"switch (sRest) {\r\n" +
"case \"clear\" :\r\n" +
"sHistory = \"\";\r\n" +
"break;\r\n" +
"case \"clipboard\" :\r\n" +
"try {\r\n" +
"Clipboard.SetText(sHistory);\r\n" +
"}\r\n" +
"catch (ex) {\r\n" +
"output(ex.Message);\r\n" +
"}\r\n" +
"break;\r\n" +
"case \"show\" :\r\n" +
"output(sHistory);\r\n" +
"break;\r\n" +
"}\r\n" +
"break;\r\n" +
"case \"eval\" :\r\n" +
"switch (sRest) {\r\n" +
"case \"clipboard\" :\r\n" +
"try {\r\n" +
"var sText = Clipboard.GetText();\r\n" +
"output(sText);\r\n" +
"output(eval(sText, \"unsafe\"));\r\n" +
"}\r\n" +
"catch(ex) {\r\n" +
"output(ex.Message);\r\n" +
"}\r\n" +
"break;\r\n" +
"default :\r\n" +
"var sFile = sRest;\r\n" +
"if (!File.Exists(sFile)) {\r\n" +
"output(\"File not found!\");\r\n" +
"break;\r\n" +
"}\r\n" +
"\r\n" +
"try {\r\n" +
"var sText = File.ReadAllText(sFile);\r\n" +
"output(sText);\r\n" +
"output(eval(sText, \"unsafe\"));\r\n" +
"}\r\n" +
"catch(ex) {\r\n" +
"output(ex.Message);\r\n" +
"}\r\n" +
"break;\r\n" +
"}\r\n" +
"break;\r\n" +
"case \"log\" :\r\n" +
"switch (sRest) {\r\n" +
"case \"clipboard\" :\r\n" +
"if (!File.Exists(sLog)) {\r\n" +
"output(\"No log file!\");\r\n" +
"break;\r\n" +
"}\r\n" +
"try {\r\n" +
"var sText = File.ReadAllText(sLog);\r\n" +
"Clipboard.SetText(sText);\r\n" +
"output(\"Done!\");\r\n" +
"}\r\n" +
"catch (ex) {\r\n" +
"output(ex.Message);\r\n" +
"}\r\n" +
"break;\r\n" +
"case \"off\" :\r\n" +
"bLog = false;\r\n" +
"break;\r\n" +
"case \"on\" :\r\n" +
"if (!File.Exists(sLog)) {\r\n" +
"output(\"No log file!  Enter the command\");\r\n" +
"output(\"log FileName\");\r\n" +
"break;\r\n" +
"}\r\n" +
"bLog = true;\r\n" +
"break;\r\n" +
"case \"show\" :\r\n" +
"Console.WriteLine(\"log \" + (bLog ? \"on\" : \"off\") + \" \" + sLog);\r\n" +
"if (File.Exists(sLog)) {\r\n" +
"var sText = File.ReadAllText(sLog);\r\n" +
"Console.WriteLine(sText);\r\n" +
"}\r\n" +
"break;\r\n" +
"default :\r\n" +
"sLog = sRest;\r\n" +
"try {\r\n" +
"if (File.Exists(sLog)) File.Delete(sLog);\r\n" +
"File.WriteAllText(sLog, \"\");\r\n" +
"bLog = true;\r\n" +
"}\r\n" +
"catch (ex) {\r\n" +
"output(ex.Message);\r\n" +
"break;\r\n" +
"}\r\n" +
"}\r\n" +
"break;\r\n" +
"case \"help\" :\r\n" +
"output(\"Interactive JScript 1.4 by Sam Example\");\r\n" +
"output(\"\");\r\n" +
"output(\"Type a JScript statement, followed by Enter\");\r\n" +
"output(\"(a closing semicolon is not needed).\");\r\n" +
"output(\"Use UpArrow to repeat a command.\");\r\n" +
"output(\" End a line of input with a space and underline ( _) to continue\");\r\n" +
"output(\"a multiline block of code.\");\r\n" +
"output(\"The prompt then changes from a > to _ character.\");\r\n" +
"output(\"\");\r\n" +
"output(\"Most classes of the .NET Framework 2.0 may be used in expressions.\");\r\n" +
"output(\"Variable types are inferred.\");\r\n" +
"output(\"To ease typing, the following namespaces are imported\");\r\n" +
"output(\"(there classes may be referenced without a namespace prefix):\");\r\n" +
"output(\"Accessibility\");\r\n" +
"output(\"Microsoft.VisualBasic\");\r\n" +
"output(\"System\");\r\n" +
"output(\"System.Collections\");\r\n" +
"output(\"System.ComponentModel\");\r\n" +
"output(\"System.Data\");\r\n" +
"output(\"System.Diagnostics\");\r\n" +
"output(\"System.Drawing\");\r\n" +
"output(\"System.IO\");\r\n" +
"output(\"System.Net\");\r\n" +
"output(\"System.Reflection\");\r\n" +
"output(\"System.Runtime.InteropServices\");\r\n" +
"output(\"System.Text\");\r\n" +
"output(\"System.Text.RegularExpressions\");\r\n" +
"output(\"System.Web\");\r\n" +
"output(\"System.Windows.Forms\");\r\n" +
"output(\"System.Xml\");\r\n" +
"output(\"\");\r\n" +
"if (bPauseOutput) pause()\r\n" +
"output(\"In addition, several built-in commands and functions are available.\");\r\n" +
"output(\"A command name is lower case, with a space before each argument,\");\r\n" +
"output(\"and no quotes around it.  A function name is lower camel case\");\r\n" +
"output(\"(words after the first are capitalized).\");\r\n" +
"output(\"\");\r\n" +
"output(\"quit = end this program\");\r\n" +
"output(\"cls = clear the screen\");\r\n" +
"output(\"eval FileName = execute a JScript file\");\r\n" +
"output(\"eval clipboard = execute JScript code on the clipboard\");\r\n" +
"output(\"cmd = pass any statement to the Windows command interpreter (cmd.exe)\");\r\n" +
"output(\"dos = execute a console-mode command and display its output\");\r\n" +
"output(\"log FileName = log output to a file\");\r\n" +
"//output(\"log show = display the log file\");\r\n" +
"output(\"log off = suspend logging\");\r\n" +
"output(\"pause on = pause output after the screen fills (default)\");\r\n" +
"output(\"pause off = continue output after the screen fills\");\r\n" +
"output(\"log on = continue logging\");\r\n" +
"//output(\"log clipboard = copy the log file to the clipboard\");\r\n" +
"output(\"net Type = list members of .NET Type\");\r\n" +
"output(\"constructors Type = list its constructors only\");\r\n" +
"output(\"events Type = list its events only\");\r\n" +
"output(\"fields Type = list its fields only\");\r\n" +
"output(\"methods Type = list its methods only\");\r\n" +
"output(\"properties Type = list its properties only\");\r\n" +
"output(\"com Object Match = list members of COM Object, optionally matching a substring\");\r\n" +
"output(\"objects Object Match = list objects in its library, optionally matching a substring\");\r\n" +
"output(\"lib Object Match = list objects and members in its library, optionally matching a substring\");\r\n" +
"output(\"dir Type/Object = directory of members of either .NET Type or COM Object\");\r\n" +
"output(\"doc Type = documentation for constructors of .NET Type\");\r\n" +
"output(\"doc Type Member = documentation for Member of .NET Type\");\r\n" +
"output(\"comCreate(sProgID) = alias for new ActiveXObject(sProgID)\");\r\n" +
"output(\"output(Object) = alias for Console.WriteLine(Object)\");\r\n" +
"output(\"\");\r\n" +
"output(\"If Window-Eyes is running, its Application object is \");\r\n" +
"output(\"automatically assigned to the we variable for typing convenience.\");\r\n" +
"break;\r\n" +
"case \"quit\" :\r\n" +
"bQuit = true;\r\n" +
"break;\r\n" +
"case \"cmd\" :\r\n" +
"var sCommand = \"cmd.exe /c \" + sRest;\r\n" +
"try {\r\n" +
"Interaction.Shell(sCommand, AppWinStyle.NormalFocus, false, -1);\r\n" +
"}\r\n" +
"catch (ex) {\r\n" +
"output(ex.Message);\r\n" +
"}\r\n" +
"break;\r\n" +
"case \"events\" :\r\n" +
"events(oRest);\r\n" +
"break;\r\n" +
"case \"constructors\" :\r\n" +
"constructors(oRest);\r\n" +
"break;\r\n" +
"case \"events\" :\r\n" +
"events(oRest);\r\n" +
"break;\r\n" +
"case \"fields\" :\r\n" +
"fields(oRest);\r\n" +
"break;\r\n" +
"case \"methods\" :\r\n" +
"methods(oRest);\r\n" +
"break;\r\n" +
"case \"properties\" :\r\n" +
"properties(oRest);\r\n" +
"break;\r\n" +
"case \"net\" :\r\n" +
"net(oRest);\r\n" +
"break;\r\n" +
"case \"dir\" :\r\n" +
"if (oRest.GetType().ToString() == \"System.__ComObject\") com(oRest, \"\", false);\r\n" +
"else net(oRest);\r\n" +
"break;\r\n" +
"default :\r\n" +
"try {\r\n" +
"output(eval(sInput, \"unsafe\"));\r\n" +
"}\r\n" +
"catch(ex) {\r\n" +
"// output(ex.Message);\r\n" +
"output(ex.description);\r\n" +
"}\r\n" +
"break;\r\n" +
"} // switch\r\n" +
"\r\n" +
"if (bQuit) break;\r\n" +
"} // while\r\n" +
"Environment.Exit(0)\r\n" +
"}");
}

/// <summary>
/// Has an empty body, so the constructor's call to it sets nothing up.
/// </summary>
private void
Initialize() {
}

/// <summary>
/// Creates no engine. Engine creation is deferred to the first INeedEngine.GetEngine call.
/// </summary>
public
Program() {
	// Currently has no effect, since Initialize is empty. Setup placed in Initialize would run
	// once for each new Program.
	Initialize();
}

/// <summary>
/// This is an explicit interface implementation, so it can only be called through an INeedEngine
/// reference, not directly on Program. Each call returns the same engine object until SetEngine
/// replaces it.
/// </summary>
VsaEngine
INeedEngine.GetEngine() {
	// The null test makes creation lazy. It also means that after SetEngine(null), the next call
	// builds a fresh engine instead of returning null.
	if (engine == null) {
		// VsaEngine.CreateEngine is the static factory from Microsoft.JScript.Vsa. It runs only
		// when no engine has been stored yet.
		engine = VsaEngine.CreateEngine();
	}
	// Returns either the engine just created or the one stored earlier, whether by a previous
	// GetEngine call or by SetEngine.
	return engine;
}

/// <summary>
/// Replaces the held engine with whatever the caller passes, including null. Later GetEngine calls
/// return this instance instead of creating their own.
/// </summary>
void
INeedEngine.SetEngine(VsaEngine o) {
	// Only the reference is overwritten. The previously held engine is not used again by this
	// class once replaced.
	engine = o;
}

}
