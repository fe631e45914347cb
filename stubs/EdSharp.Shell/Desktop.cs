// Stand-in for the desktop shell's "open" (ShellExecute with a verb): this machine has no Windows
// desktop to hand a file or address to its associated program, so each request is recorded in
// Requests and appended to Desktop.log in the editor's data folder, where a run can be checked.
using System.Collections.Generic;
using System.IO;

namespace EdSharp.Shell
{
public static class Desktop
{
    public static readonly List<string> Requests = new List<string>();

    // Opens sTarget (a file, folder or address) with the program associated with sVerb ("open", "edit", "print").
    public static void Open(string sTarget, string sVerb = "open")
    {
        var sLine = sVerb + " " + sTarget;
        Requests.Add(sLine);
        File.AppendAllText(Path.Combine(App.DataDir, "Desktop.log"), sLine + "\r\n");
    }
}
}
