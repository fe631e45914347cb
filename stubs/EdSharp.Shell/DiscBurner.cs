// Stand-in for a disc burner (Burn to CD): this machine has none, so the files it is asked to
// write are recorded (Requests, StandIns.log).
using System.Collections.Generic;

namespace EdSharp.Shell
{
public static class DiscBurner
{
    public static readonly List<string> Requests = new List<string>();

    public static void Burn(IEnumerable<string> files)
    {
        foreach (var sFile in files) DesktopShell.Record(Requests, "burn " + sFile);
    }
}
}
