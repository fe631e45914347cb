using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Brinotia;
using WatiN.Core;
using Xunit;

// JaxWebBrowser against pages served on 127.0.0.1 by a small server each test starts on a free port.
public class WebTests : IDisposable
{
    const string Page = "<html><body><form action='send' method='post'><input name='user' id='uid'><textarea name='note'>a &amp; b</textarea>"
        + "<select name='color' id='cid'><option value='r'>Red</option><option value='g'>Green</option></select>"
        + "<input type='checkbox' name='news' value='y'><input type='submit' name='go' id='goid' value='Send'></form>"
        + "<form action='/search'><input name='q' value='start'><button name='find' id='fid' value='f'>Find</button></form>"
        + "<a href='file.bin'>Get</a><a href='/other'>Other</a></body></html>";
    readonly HttpListener server = new HttpListener();
    readonly List<string> received = new List<string>();
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;
    readonly string url, dir = Path.Combine(Path.GetTempPath(), "web-" + Guid.NewGuid().ToString("N"));
    readonly JaxWebBrowser web;

    public WebTests()
    {
        var port = new TcpListener(IPAddress.Loopback, 0);
        port.Start();
        url = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/";
        port.Stop();
        server.Prefixes.Add(url);
        server.Start();
        new Thread(Serve) { IsBackground = true }.Start();
        Console.SetOut(output);
        web = new JaxWebBrowser();
        web.GoTo(url);
    }

    void Serve()
    {
        try
        {
            while (true)
            {
                var c = server.GetContext();
                var body = new StreamReader(c.Request.InputStream).ReadToEnd();
                lock (received) received.Add(c.Request.HttpMethod + " " + c.Request.RawUrl + (body == "" ? "" : " " + body));
                var text = Page;
                if (c.Request.RawUrl == "/file.bin") { c.Response.AddHeader("Content-Disposition", "attachment; filename=file.bin"); text = "file body"; }
                else if (c.Request.RawUrl == "/missing") c.Response.StatusCode = 404;
                var bytes = Encoding.UTF8.GetBytes(text);
                c.Response.OutputStream.Write(bytes, 0, bytes.Length);
                c.Response.Close();
            }
        }
        catch (Exception) { }
    }

    string Last { get { lock (received) return received[received.Count - 1]; } }
    string Output { get { return output.ToString().Replace("\r", ""); } }

    public void Dispose()
    {
        Console.SetOut(console);
        server.Close();
        if (Directory.Exists(dir)) Directory.Delete(dir, true);
    }

    [Fact]
    public void InitPrintsMarkersAndReplacesSettings()
    {
        JaxWebBrowser.Init();
        Assert.Equal("40\n41\n", Output);
        Assert.Equal(300, Settings.Instance.WaitForCompleteTimeOut);
        Assert.Equal(300, Settings.Instance.WaitUntilExistsTimeOut);
        Assert.Equal(100, Settings.Instance.SleepTime);
    }

    [Fact]
    public void DownloadUrlSavesTheFileAndIsFalseWhenNothingArrives()
    {
        var file = Path.Combine(dir, "sub", "f.bin");
        Assert.True(web.DownloadUrl(url + "file.bin", file, 5, 5));
        Assert.Equal("file body", File.ReadAllText(file));
        Assert.Equal(url + "file.bin\n" + file + "\n", Output);
        Assert.False(web.DownloadUrl(url + "missing", file, 1, 1));
        Assert.False(File.Exists(file));
    }

    [Fact]
    public void DownloadLinkClicksTheLinkAndIsFalseWithoutIt()
    {
        var file = Path.Combine(dir, "f.bin");
        Assert.True(web.DownloadLink("file.bin", file, 5, 5));
        Assert.Equal("file body", File.ReadAllText(file));
        Assert.False(web.DownloadLink(url + "none.bin", file, 1, 1));
        Assert.Equal("Control not found!\n", Output);
    }

    [Fact]
    public void SetTextFieldByNameTypesTheValue()
    {
        web.SetTextFieldByName("user", "ann lee");
        web.SetTextFieldByName("note", "x=1&y");
        web.SetTextFieldByName("nobody", "x");
        Assert.Equal("TextField not found!\n", Output);
        web.ClickButtonById("goid");
        Assert.Equal("POST /send user=ann+lee&note=x%3D1%26y&color=r&go=Send", Last);
    }

    [Fact]
    public void SetTextFieldByIdTypesTheValue()
    {
        web.SetTextFieldById("uid", "bob");
        web.SetTextFieldById("user", "x");
        Assert.Equal("TextField not found!\n", Output);
        web.ClickButtonByName("go");
        Assert.Equal("POST /send user=bob&note=a+%26+b&color=r&go=Send", Last);
    }

    [Fact]
    public void SetSelectListSelectsTheItemByText()
    {
        web.SetSelectList("id", "ignored", "cid", "Green");
        web.SetSelectList("name", "ignored", "nothing", "Red");
        web.ClickButtonByValue("Send");
        Assert.Equal("POST /send user=&note=a+%26+b&color=g&go=Send", Last);
    }

    [Fact]
    public void ClickButtonByValueSendsItsFormAndMovesToTheAnswer()
    {
        web.SetTextFieldByName("user", "cy");
        web.ClickButtonByValue("Send");
        Assert.Equal("POST /send user=cy&note=a+%26+b&color=r&go=Send", Last);
        Assert.Equal(url + "send", web.Url);
        web.ClickButtonByValue("Send");
        Assert.Equal("POST /send user=&note=a+%26+b&color=r&go=Send", Last);
    }

    [Fact]
    public void ClickButtonByIdSendsAGetForm()
    {
        web.SetTextFieldByName("q", "two words");
        web.ClickButtonById("fid");
        Assert.Equal("GET /search?q=two+words&find=f", Last);
    }

    [Fact]
    public void ClickButtonByNameSendsOnlyThatButtonsForm()
    {
        web.SetTextFieldByName("user", "dee");
        web.SetTextFieldByName("q", "other form");
        web.ClickButtonByName("find");
        Assert.Equal("GET /search?q=other+form&find=f", Last);
    }

    [Fact]
    public void ClickLinkByUrlFollowsTheHref()
    {
        web.ClickLinkByUrl(url + "other");
        Assert.Equal("GET /other", Last);
        Assert.Equal(url + "other", web.Url);
    }

    [Fact]
    public void FireEventFiresAtTheFoundControl()
    {
        web.FireEvent("SelectList", "name", "color", "onchange");
        web.FireEvent("Link", "url", "/other", "onclick");
        Assert.Equal(new[] { "FireEvent onchange select color", "FireEvent onclick a " }, web.Log.FindAll(s => s.StartsWith("FireEvent")));
        Assert.Single(received);
    }

    [Fact]
    public void FindControlPrintsErrorForAnUnknownKind()
    {
        Assert.Null(web.FindControl("CheckBox", "name", "news"));
        Assert.Equal("Error\n", Output);
        Assert.IsType<TextField>(web.FindControl("TextField", null, "start"));
    }
}
