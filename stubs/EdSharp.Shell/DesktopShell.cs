// Stand-in for the desktop shell's "open" (and its other verbs: edit, print, send to): this
// machine has no desktop shell, so each request is recorded (Requests, and a line in
// StandIns.log in the editor's data folder) for a run to be checked.
using System;
using System.Collections.Generic;
using System.IO;

namespace EdSharp.Shell
{
public static class DesktopShell
{
    public static readonly List<string> Requests = new List<string>();

    public static void Open(string sTarget, string sVerb = "open")
    {
        Record(Requests, "shell " + sVerb + " " + sTarget);
    }

    // Keeps a request in a stand-in's list and appends it to the log.
    public static void Record(List<string> list, string sRequest)
    {
        list.Add(sRequest);
        Directory.CreateDirectory(App.DataDir);
        File.AppendAllText(Path.Combine(App.DataDir, "StandIns.log"), DateTime.Now.ToString("s") + " " + sRequest + "\n");
    }
}
}
