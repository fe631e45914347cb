// Stand-in for the default printer: this machine has none, so each job is recorded (Jobs, and a
// line in StandIns.log in the editor's data folder).
using System.Collections.Generic;

namespace EdSharp.Shell
{
public static class Printer
{
    public static readonly List<string> Jobs = new List<string>();

    public static void Print(string sTitle, string sText)
    {
        DesktopShell.Record(Jobs, "print " + sTitle + " " + sText.Length + " characters");
    }
}
}
