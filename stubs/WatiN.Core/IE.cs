// Stand-in for WatiN.Core's IE, Settings, DefaultSettings and Find (browser automation). The browser
// window itself (Internet Explorer) is the host: this plain stand-in shows nothing; it fetches pages over
// HTTP, parses them with HtmlAgilityPack, and records in Log every request and fired event.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using HtmlAgilityPack;
using WatiN.Core.Interfaces;

namespace WatiN.Core
{
	public class IE
	{
		readonly HttpClient http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() })
			{ Timeout = TimeSpan.FromSeconds(Settings.Instance.WaitForCompleteTimeOut) };
		readonly List<IDialogHandler> handlers = new List<IDialogHandler>();
		internal HtmlDocument Page = new HtmlDocument();
		public string Url { get; private set; } = "about:blank";
		public readonly List<string> Log = new List<string>();

		public void GoTo(string url) { Navigate(new HttpRequestMessage(HttpMethod.Get, Resolve(url))); }
		internal Uri Resolve(string url) { return new Uri(new Uri(Url), url); }
		public void AddDialogHandler(IDialogHandler handler) { handlers.Add(handler); }
		public void RemoveDialogHandler(IDialogHandler handler) { handlers.Remove(handler); }

		public TextField TextField(Constraint c) { return Find<TextField>(c, (tag, type) => tag == "textarea" || tag == "input" && !"checkbox radio submit button reset image file".Split().Contains(type)); }
		public Button Button(Constraint c) { return Find<Button>(c, (tag, type) => tag == "button" || tag == "input" && "submit button reset image".Split().Contains(type)); }
		public Link Link(Constraint c) { return Find<Link>(c, (tag, type) => tag == "a"); }
		public SelectList SelectList(Constraint c) { return Find<SelectList>(c, (tag, type) => tag == "select"); }

		T Find<T>(Constraint c, Func<string, string, bool> kind) where T : Element, new()
		{
			foreach (var n in Page.DocumentNode.Descendants().Where(n => n.NodeType == HtmlNodeType.Element))
			{
				var e = new T { Node = n, Browser = this };
				if (kind(n.Name, e.Type) && c.Matches(e)) return e;
			}
			return null;
		}

		// A response sent as an attachment or that is not text raises the file download dialog, which the
		// most recently added handler that takes it handles (one left from a failed download is passed
		// over by the newer one); anything else becomes the page shown.
		internal void Navigate(HttpRequestMessage request)
		{
			Log.Add(request.Method + " " + request.RequestUri + (request.Content == null ? "" : " " + request.Content.ReadAsStringAsync().Result));
			// No connection is kept open: Mono aborts at exit when one still waits in the thread pool.
			request.Headers.ConnectionClose = true;
			HttpResponseMessage r;
			try { r = http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead).Result; }
			catch (AggregateException e) { Log.Add("failed: " + e.InnerException.Message); return; }
			var type = r.Content.Headers.ContentType?.MediaType ?? "text/html";
			if (r.IsSuccessStatusCode && (r.Content.Headers.ContentDisposition?.DispositionType == "attachment" || !type.StartsWith("text/")))
			{
				if (!Enumerable.Reverse(handlers).Any(h => h.HandleDialog(r))) r.Dispose();
				return;
			}
			Url = r.RequestMessage.RequestUri.ToString();
			Page = new HtmlDocument();
			Page.LoadHtml(r.Content.ReadAsStringAsync().Result);
		}
	}

	public class Constraint
	{
		internal Func<Element, bool> Matches;
	}

	public static class Find
	{
		public static Constraint By(string attribute, string value) { return new Constraint { Matches = e => e.Node.GetAttributeValue(attribute, null) == value }; }
		public static Constraint ByValue(string value) { return new Constraint { Matches = e => e.Value == value }; }
		// Both the link's href and the given url are taken relative to the page shown.
		public static Constraint ByUrl(string url) { return new Constraint { Matches = e => e.Node.GetAttributeValue("href", null) is string h && e.Browser.Resolve(h) == e.Browser.Resolve(url) }; }
	}

	public static class Settings
	{
		public static DefaultSettings Instance { get; set; } = new DefaultSettings();
	}

	// Timeouts are in seconds, SleepTime in milliseconds. The window is never shown and every dialog
	// goes to the handlers, so MakeNewIeInstanceVisible, AutoCloseDialogs and AutoStartDialogWatcher are
	// only kept; WaitUntilExistsTimeOut too, as a fetched page is complete.
	public class DefaultSettings
	{
		public bool AutoCloseDialogs { get; set; } = true;
		public bool AutoStartDialogWatcher { get; set; } = true;
		public bool MakeNewIeInstanceVisible { get; set; } = true;
		public int SleepTime { get; set; } = 100;
		public int WaitForCompleteTimeOut { get; set; } = 30;
		public int WaitUntilExistsTimeOut { get; set; } = 30;
	}
}
