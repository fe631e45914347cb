/*
 * Runs a script file inside a JScript global scope. RunScript imports a fixed list of namespaces
 * into the scope's engine and calls Program.Main. It then has Lbc run Init and reads Lbc's
 * CodeFile value into sFile. It passes that value to File.ReadAllText, keeps the text in sText and
 * evaluates it with the same engine, so the evaluated script can use the imported names. Program's
 * partial part supplies a JScript template whose Main is empty.
 */
using System;
using System.Runtime.CompilerServices;
using Microsoft.JScript;
using Microsoft.JScript.Vsa;

[CompilerGlobalScopeAttribute()]
public class ScriptRunnerScope : Microsoft.JScript.GlobalScope {
  /// <summary>
  /// Static, so every instance shares it and each RunScript call overwrites it with the CodeFile
  /// value.
  /// </summary>
  public static System.Object sFile;
  /// <summary>
  /// Static; holds the text read from sFile and passed to the evaluator, replaced on each run.
  /// </summary>
  public static System.Object sText;
  /// <summary>
  /// Reuses the parent's engine, so the imports and the evaluation in RunScript act on that engine.
  /// </summary>
  public ScriptRunnerScope(Microsoft.JScript.GlobalScope parent) : 
      base(parent, parent.engine) {
  }
  public System.Object RunScript() {
    // Each import lets the engine resolve short names such as Lbc and File, so these calls must
    // run before any lookup below.
    Microsoft.JScript.Import.JScriptImport("Brinotia", this.engine);
    Microsoft.JScript.Import.JScriptImport("WatiN.Core", this.engine);
    Microsoft.JScript.Import.JScriptImport("WatiN.Core.DialogHandlers", this.engine);
    Microsoft.JScript.Import.JScriptImport("Accessibility", this.engine);
    Microsoft.JScript.Import.JScriptImport("Microsoft.VisualBasic", this.engine);
    Microsoft.JScript.Import.JScriptImport("Microsoft.VisualBasic.Compatibility.VB6", this.engine);
    Microsoft.JScript.Import.JScriptImport("Microsoft.VisualBasic.ApplicationServices", this.engine);
    Microsoft.JScript.Import.JScriptImport("Microsoft.VisualBasic.Devices", this.engine);
    Microsoft.JScript.Import.JScriptImport("Microsoft.VisualBasic.FileIO", this.engine);
    Microsoft.JScript.Import.JScriptImport("Microsoft.VisualBasic.Logging", this.engine);
    Microsoft.JScript.Import.JScriptImport("Microsoft.VisualBasic.MyServices", this.engine);
    Microsoft.JScript.Import.JScriptImport("Microsoft.Win32", this.engine);
    Microsoft.JScript.Import.JScriptImport("System", this.engine);
    Microsoft.JScript.Import.JScriptImport("System.Collections", this.engine);
    Microsoft.JScript.Import.JScriptImport("System.Collections.ObjectModel", this.engine);
    Microsoft.JScript.Import.JScriptImport("System.Collections.Specialized", this.engine);
    Microsoft.JScript.Import.JScriptImport("System.ComponentModel", this.engine);
    Microsoft.JScript.Import.JScriptImport("System.Data", this.engine);
    Microsoft.JScript.Import.JScriptImport("System.Data.OleDb", this.engine);
    Microsoft.JScript.Import.JScriptImport("System.Diagnostics", this.engine);
    Microsoft.JScript.Import.JScriptImport("System.Drawing", this.engine);
    Microsoft.JScript.Import.JScriptImport("System.IO", this.engine);
    Microsoft.JScript.Import.JScriptImport("System.Media", this.engine);
    Microsoft.JScript.Import.JScriptImport("System.Net", this.engine);
    Microsoft.JScript.Import.JScriptImport("System.Reflection", this.engine);
    Microsoft.JScript.Import.JScriptImport("System.Runtime.InteropServices", this.engine);
    Microsoft.JScript.Import.JScriptImport("System.Text", this.engine);
    Microsoft.JScript.Import.JScriptImport("System.Text.RegularExpressions", this.engine);
    Microsoft.JScript.Import.JScriptImport("System.Threading", this.engine);
    Microsoft.JScript.Import.JScriptImport("System.Web", this.engine);
    Microsoft.JScript.Import.JScriptImport("System.Windows.Forms", this.engine);
    Microsoft.JScript.Import.JScriptImport("System.Xml", this.engine);
    // Bindings start with a null target; obj is set just before each binding is used.
    Microsoft.JScript.LateBinding initBinding = new Microsoft.JScript.LateBinding("Init", 
        null);
    Microsoft.JScript.LateBinding codeFileBinding = new Microsoft.JScript.LateBinding("CodeFile", 
        null);
    Microsoft.JScript.LateBinding readAllTextBinding = new Microsoft.JScript.LateBinding("ReadAllText", 
        null);
    // Runs before Init, so Init and CodeFile run after whatever Main does.
    Program.Main();
    // Looks in the current script scope for a member named Lbc first. Only when none exists does
    // it fall back to the Brinotia.Lbc type, so a script-level Lbc takes precedence.
    System.Object initOwner = ((Microsoft.JScript.IActivationObject)this.engine.ScriptObjectStackTop()).GetMemberValue("Lbc", 
        0);
    if (Microsoft.JScript.Binding.IsMissing(initOwner)) {
      initOwner = typeof(Brinotia.Lbc);
    }
    initBinding.obj = Microsoft.JScript.Convert.ToObject(initOwner, this.engine);
    initBinding.Call(new System.Object[0], false, 
        false, this.engine);
    // Looked up again rather than reusing initOwner, so a Lbc member that exists in the scope at
    // this point wins here.
    System.Object codeFileOwner = ((Microsoft.JScript.IActivationObject)this.engine.ScriptObjectStackTop()).GetMemberValue("Lbc", 
        0);
    if (Microsoft.JScript.Binding.IsMissing(codeFileOwner)) {
      codeFileOwner = typeof(Brinotia.Lbc);
    }
    codeFileBinding.obj = Microsoft.JScript.Convert.ToObject(codeFileOwner, this.engine);
    // Reads CodeFile as a value with no call, which differs from the Init call.
    sFile = codeFileBinding.GetNonMissingValue();
    // Same precedence as for Lbc: a script-level File member comes before System.IO.File.
    System.Object fileOwner = ((Microsoft.JScript.IActivationObject)this.engine.ScriptObjectStackTop()).GetMemberValue("File", 
        0);
    if (Microsoft.JScript.Binding.IsMissing(fileOwner)) {
      fileOwner = typeof(System.IO.File);
    }
    readAllTextBinding.obj = Microsoft.JScript.Convert.ToObject(fileOwner, this.engine);
    // One argument, the CodeFile value, so ReadAllText returns that file's whole text.
    sText = readAllTextBinding.Call(new System.Object[] {
                      sFile}, false, false, this.engine);
    // Evaluates the text in this engine, so it sees the imports above; RunScript returns null
    // whatever the script yields.
    Microsoft.JScript.Eval.JScriptEvaluate(sText, this.engine);
    return null;
  }
}
public partial class Program {
  static Program() {
  }
  public static System.String GetTemplateSource() {
    // A JScript Main marked with STAThreadAttribute and an empty body; the lines are separated by
    // CR LF.
    return "STAThreadAttribute()\r\nstatic function Main() {\r\n}";
  }
  private void InitializeInstance() {
  }
}
