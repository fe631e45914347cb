// Stand-in for the default printer: each print job (its title and text) is recorded in Jobs and
// appended to Printer.log in the editor's data folder, where a run can be checked.
using System.Collections.Generic;
using System.IO;

namespace EdSharp.Shell
{
public static class Printer
{
    public static readonly List<string> Jobs = new List<string>();

    public static void Print(string sTitle, string sText)
    {
        Jobs.Add(sTitle);
        File.AppendAllText(Path.Combine(App.DataDir, "Printer.log"), "Job: " + sTitle + "\r\n" + sText + "\r\n\f\r\n");
    }
}
}
