// Stand-in for a web translation service (Translate Language): no service is reachable from this
// machine, so each request is recorded (Requests, StandIns.log) and the text comes back as sent.
using System.Collections.Generic;

namespace EdSharp.Shell
{
public static class TranslationService
{
    public static readonly List<string> Requests = new List<string>();

    public static string Translate(string sText, string sLanguage)
    {
        DesktopShell.Record(Requests, "translate " + sLanguage + " " + sText.Length + " characters");
        return sText;
    }
}
}
