/*
 * Runs JaxWebBrowser code files in the JScript console against a local HttpListener that each test
 * instance starts on a free port. Serve records every request as "METHOD url body" in received and
 * answers with Page, a file download, or a 404. Run writes a script that first opens the page, so
 * received[0] is always that first GET, and tests check what the program printed and the last
 * request sent.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

// JaxWebBrowser from a code file run by Interactive JScript (bash run.sh jscript file), against pages
// served on 127.0.0.1 by a small server each test starts on a free port.
public class WebTests : IDisposable
{
    /// <summary>
    /// The POST form has a text input, a textarea whose "&amp;amp;" decodes to "a &amp; b", a
    /// select defaulting to r, an unchecked checkbox and a named submit; the second form is sent by
    /// GET to /search.
    /// </summary>
    const string Page = "<html><body><form action='send' method='post'><input name='user' id='uid'><textarea name='note'>a &amp; b</textarea>"
        + "<select name='color' id='cid'><option value='r'>Red</option><option value='g'>Green</option></select>"
        + "<input type='checkbox' name='news' value='y'><input type='submit' name='go' id='goid' value='Send'></form>"
        + "<form action='/search'><input name='q' value='start'><button name='find' id='fid' value='f'>Find</button></form>"
        + "<a href='file.bin'>Get</a><a href='/other'>Other</a></body></html>";
    static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../.."));
    readonly HttpListener server = new HttpListener();
    readonly List<string> received = new List<string>();
    readonly string url, dir = Path.Combine(Path.GetTempPath(), "web-" + Guid.NewGuid().ToString("N"));

    public WebTests()
    {
        // Port 0 asks the system for a free port, which is read and released so HttpListener can
        // take it.
        var port = new TcpListener(IPAddress.Loopback, 0);
        port.Start();
        url = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/";
        port.Stop();
        server.Prefixes.Add(url);
        server.Start();
        new Thread(Serve) { IsBackground = true }.Start();
        Directory.CreateDirectory(dir);
    }

    void Serve()
    {
        try
        {
            while (true)
            {
                var c = server.GetContext();
                var body = new StreamReader(c.Request.InputStream).ReadToEnd();
                // Locked because the test thread reads received while this thread adds to it; the
                // body is appended only when it is not empty.
                lock (received) received.Add(c.Request.HttpMethod + " " + c.Request.RawUrl + (body == "" ? "" : " " + body));
                var text = Page;
                // /missing still returns the page body, but with status 404.
                if (c.Request.RawUrl == "/file.bin") { c.Response.AddHeader("Content-Disposition", "attachment; filename=file.bin"); text = "file body"; }
                else if (c.Request.RawUrl == "/missing") c.Response.StatusCode = 404;
                var bytes = Encoding.UTF8.GetBytes(text);
                c.Response.OutputStream.Write(bytes, 0, bytes.Length);
                c.Response.Close();
            }
        }
        catch (Exception) { }
    }

    public void Dispose()
    {
        server.Close();
        Directory.Delete(dir, true);
    }

    // Runs the lines as a code file after `web` has opened the page; gives what the program printed.
    string Run(string lines)
    {
        var script = Path.Combine(dir, "web.js");
        // dir gets a trailing "/" so scripts can append file names to it directly.
        File.WriteAllText(script, "var url = '" + url + "', dir = '" + dir + "/'\nvar web = new JaxWebBrowser()\nweb.GoTo(url)\n" + lines);
        var p = Process.Start(new ProcessStartInfo("bash", "run.sh jscript " + script) { WorkingDirectory = Root, UseShellExecute = false, RedirectStandardOutput = true });
        var s = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        return s.Replace("\r", "");
    }

    /// <summary>
    /// The most recent request the server received.
    /// </summary>
    string Last { get { lock (received) return received[received.Count - 1]; } }

    [Fact]
    public void InitPrintsMarkersAndReplacesTheSettings()
    {
        // Init prints 40 and 41, then the settings read back as 300, 300 and 100.
        Assert.Equal("40\n41\n300 300 100\n", Run("JaxWebBrowser.Init()\nprint(Settings.Instance.WaitForCompleteTimeOut + ' ' + Settings.Instance.WaitUntilExistsTimeOut + ' ' + Settings.Instance.SleepTime)"));
    }

    [Fact]
    public void DownloadUrlSavesTheFileAndIsFalseWhenNothingArrives()
    {
        var s = Run("print(web.DownloadUrl(url + 'file.bin', dir + 'sub/f.bin', 5, 5))\nprint(File.ReadAllText(dir + 'sub/f.bin'))\n"
            + "print(web.DownloadUrl(url + 'missing', dir + 'sub/f.bin', 1, 1))\nweb.GoTo(url + 'file.bin')\nprint(web.DownloadUrl(url + 'file.bin', dir + 'sub/g.bin', 5, 5))");
        // Each DownloadUrl call prints the URL and the target path before returning its result;
        // the /missing download returns false.
        Assert.Equal(url + "file.bin\n" + dir + "/sub/f.bin\ntrue\nfile body\n" + url + "missing\n" + dir + "/sub/f.bin\nfalse\n"
            + url + "file.bin\n" + dir + "/sub/g.bin\ntrue\n", s);
        // The failed download to sub/f.bin leaves no file there, even though the first call had
        // written it.
        Assert.False(File.Exists(dir + "/sub/f.bin"));
        Assert.Equal("file body", File.ReadAllText(dir + "/sub/g.bin"));
    }

    [Fact]
    public void DownloadLinkClicksTheLinkAndIsFalseWithoutIt()
    {
        // The relative href 'file.bin' is found, but no link has the absolute none.bin URL, so
        // that call prints the message and returns false.
        Assert.Equal("true\nControl not found!\nfalse\n", Run("print(web.DownloadLink('file.bin', dir + 'f.bin', 5, 5))\nprint(web.DownloadLink(url + 'none.bin', dir + 'g.bin', 1, 1))\nweb.GoTo(url + 'file.bin')"));
        Assert.Equal("GET /file.bin", Last);
        Assert.Equal("file body", File.ReadAllText(dir + "/f.bin"));
        Assert.False(File.Exists(dir + "/g.bin"));
    }

    [Fact]
    public void SetTextFieldByNameTypesTheValue()
    {
        Assert.Equal("TextField not found!\n", Run("web.SetTextFieldByName('user', 'ann lee')\nweb.SetTextFieldByName('note', 'x=1&y')\nweb.SetTextFieldByName('nobody', 'x')\nweb.ClickButtonById('goid')"));
        // Form encoding turns the space into "+" and "=" and "&" into %3D and %26; the unchecked
        // checkbox is left out, while the select default and the submit button's name and value
        // are included.
        Assert.Equal("POST /send user=ann+lee&note=x%3D1%26y&color=r&go=Send", Last);
    }

    [Fact]
    public void SetTextFieldByIdTypesTheValue()
    {
        // SetTextFieldById does not match the name 'user', so only 'bob' is set, and the textarea
        // sends its decoded default "a & b".
        Assert.Equal("TextField not found!\n", Run("web.SetTextFieldById('uid', 'bob')\nweb.SetTextFieldById('user', 'x')\nweb.ClickButtonByName('go')"));
        Assert.Equal("POST /send user=bob&note=a+%26+b&color=r&go=Send", Last);
    }

    [Fact]
    public void SetSelectListSelectsTheItemByText()
    {
        // Selecting by name in a missing list prints nothing; only the list found by id changes,
        // to g.
        Assert.Equal("", Run("web.SetSelectList('id', 'ignored', 'cid', 'Green')\nweb.SetSelectList('name', 'ignored', 'nothing', 'Red')\nweb.ClickButtonByValue('Send')"));
        Assert.Equal("POST /send user=&note=a+%26+b&color=g&go=Send", Last);
    }

    [Fact]
    public void ClickButtonByValueSendsItsFormAndMovesToTheAnswer()
    {
        Assert.Equal(url + "send\n", Run("web.SetTextFieldByName('user', 'cy')\nweb.ClickButtonByValue('Send')\nprint(web.Url)\nweb.ClickButtonByValue('Send')"));
        // Index 0 is the opening GET; the answer page holds the form again, so the second click
        // sends an empty user.
        Assert.Equal(new[] { "POST /send user=cy&note=a+%26+b&color=r&go=Send", "POST /send user=&note=a+%26+b&color=r&go=Send" }, received.GetRange(1, 2));
    }

    [Fact]
    public void ClickButtonByIdSendsAGetForm()
    {
        Run("web.SetTextFieldByName('q', 'two words')\nweb.ClickButtonById('fid')");
        // In a GET form the fields go into the query string, followed by the clicked button's name
        // and value.
        Assert.Equal("GET /search?q=two+words&find=f", Last);
    }

    [Fact]
    public void ClickButtonByNameSendsOnlyThatButtonsForm()
    {
        // user was set in the other form, so it is not sent.
        Run("web.SetTextFieldByName('user', 'dee')\nweb.SetTextFieldByName('q', 'other form')\nweb.ClickButtonByName('find')");
        Assert.Equal("GET /search?q=other+form&find=f", Last);
    }

    [Fact]
    public void ClickLinkByUrlFollowsTheHref()
    {
        Assert.Equal(url + "other\n", Run("web.ClickLinkByUrl(url + 'other')\nprint(web.Url)"));
        Assert.Equal("GET /other", Last);
    }

    [Fact]
    public void FireEventFiresAtTheFoundControl()
    {
        // Log[0] is skipped; each later entry names the event, the tag and the name attribute,
        // which is empty for the link, and no event leads to a new request.
        Assert.Equal("FireEvent onchange select color\nFireEvent onclick a \n",
            Run("web.FireEvent('SelectList', 'name', 'color', 'onchange')\nweb.FireEvent('Link', 'url', '/other', 'onclick')\nfor (var i = 1; i < web.Log.Count; i++) print(web.Log[i])"));
        Assert.Single(received);
    }

    [Fact]
    public void FindControlPrintsErrorForAnUnknownKind()
    {
        // An unknown kind prints "Error" and returns null; a TextField lookup with a null
        // attribute still returns a TextField object.
        Assert.Equal("Error\ntrue\nTextField\n", Run("print(web.FindControl('CheckBox', 'name', 'news') == null)\nprint(web.FindControl('TextField', null, 'start').GetType().Name)"));
    }
}
