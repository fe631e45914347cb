// Stand-in for the desktop's mail client (a message handed to it to send): this machine has none,
// so each message is recorded (Messages, and a line in StandIns.log in the editor's data folder).
using System.Collections.Generic;

namespace EdSharp.Shell
{
public static class MailClient
{
    public static readonly List<string> Messages = new List<string>();

    // Sends a message to sTo; sAttachment is a file path or "".
    public static void Send(string sTo, string sSubject, string sBody, string sAttachment)
    {
        DesktopShell.Record(Messages, "mail to " + sTo + " subject " + sSubject + (sAttachment.Length > 0 ? " attachment " + sAttachment : "") + " body " + sBody.Replace("\r", "").Replace("\n", "\\n"));
    }
}
}
