// Stand-in for the desktop's mail client (a message handed to it to send): each message is recorded
// in Messages and appended to Mail.log in the editor's data folder, where a run can be checked.
using System.Collections.Generic;
using System.IO;

namespace EdSharp.Shell
{
public static class MailClient
{
    public static readonly List<string> Messages = new List<string>();

    // Sends a message to sTo; sAttachment is a file path or "".
    public static void Send(string sTo, string sSubject, string sBody, string sAttachment)
    {
        var sLine = "To: " + sTo + "\r\nSubject: " + sSubject + "\r\nAttachment: " + sAttachment + "\r\n\r\n" + sBody;
        Messages.Add(sLine);
        File.AppendAllText(Path.Combine(App.DataDir, "Mail.log"), sLine + "\r\n.\r\n");
    }
}
}
