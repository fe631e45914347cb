using System;
using Microsoft.JScript;
using Microsoft.JScript.Vsa;

// The program's start: makes the engine and its global scope and runs the global code. The stack
// frame of a Program lets typed code call the console's functions by name.
public class Start
{
	[STAThread]
	public static void Main()
	{
		VsaEngine engine = VsaEngine.CreateEngine();
		StackFrame.PushStackFrameForMethod(new Program(), new JSLocalField[0], engine);
		new ScriptRunnerScope((GlobalScope)engine.GetGlobalScope().GetObject()).RunScript();
	}
}
