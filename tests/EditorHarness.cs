using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EdSharp;

// Starts the editor's frame as App.Main does, over a data folder of its own, and runs its menu
// commands through menuItem_Click by their captions.
public class EditorHarness : IDisposable
{
    public readonly string Dir = Path.Combine(Path.GetTempPath(), "edsharp-" + Guid.NewGuid().ToString("N"));
    public readonly MdiFrame Frame;

    public EditorHarness()
    {
        Directory.CreateDirectory(Dir);
        App.DataDir = Dir;
        Frame = App.Frame = new MdiFrame();
        Frame.Show();
        Application.DoEvents();
    }

    public RichTextBox Box { get { return Frame.ActiveBox; } }

    public DocumentWindow NewDocument(string sText)
    {
        var doc = Frame.NewDocument(sText, "");
        Application.DoEvents();
        return doc;
    }

    public ToolStripMenuItem Item(string sCaption)
    {
        return Frame.MenuItems.First(item => item.Text.Replace("&", "").TrimEnd(' ', '.') == sCaption);
    }

    // Runs a command by its caption, as a click on its menu item; returns the status bar text.
    public string Run(string sCaption)
    {
        Item(sCaption).PerformClick();
        Application.DoEvents();
        return Frame.StatusText;
    }

    public void Dispose()
    {
        foreach (var child in Frame.MdiChildren) { ((DocumentWindow)child).Modified = false; }
        Frame.Dispose();
        App.Frame = null;
        try { Directory.Delete(Dir, true); } catch (IOException) { }
    }
}
