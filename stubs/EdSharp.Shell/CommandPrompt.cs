// Stand-in for the Windows command prompt (cmd.exe): "cmd.exe /c command" runs the command in
// this machine's shell (/bin/sh) and gives back its output; opening a prompt window in a folder is
// recorded (Requests, StandIns.log), as there is no console window to open.
using System.Collections.Generic;
using System.Diagnostics;

namespace EdSharp.Shell
{
public static class CommandPrompt
{
    public static readonly List<string> Requests = new List<string>();

    // Runs sCommand in sFolder and returns what it wrote (output and errors, as a console shows them).
    public static string Run(string sCommand, string sFolder)
    {
        DesktopShell.Record(Requests, "cmd /c " + sCommand);
        var sQuoted = "\"exec 2>&1; " + sCommand.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        var info = new ProcessStartInfo("/bin/sh", "-c " + sQuoted) { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = sFolder };
        using (var process = Process.Start(info))
        {
            var sOutput = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return sOutput;
        }
    }

    public static void Open(string sFolder)
    {
        DesktopShell.Record(Requests, "cmd open " + sFolder);
    }
}
}
