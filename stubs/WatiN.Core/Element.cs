// Stand-in for WatiN.Core's Element, TextField, Button, Link and SelectList: an element of the page the
// IE stand-in shows. Typing and selecting change the page's own HTML nodes, so a later submit sends them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using HtmlAgilityPack;

namespace WatiN.Core
{
	public class Element
	{
		internal HtmlNode Node;
		internal IE Browser;
		internal string Type { get { return Node.GetAttributeValue("type", Node.Name == "button" ? "submit" : "").ToLowerInvariant(); } }

		internal string Value
		{
			get
			{
				if (Node.Name == "select") { var o = Node.Descendants("option").FirstOrDefault(n => n.Attributes.Contains("selected")) ?? Node.Descendants("option").FirstOrDefault(); return o == null ? null : Option(o); }
				if (Node.Name == "textarea" && !Node.Attributes.Contains("value")) return HtmlEntity.DeEntitize(Node.InnerText);
				return Node.GetAttributeValue("value", Node.Name != "input" ? null : Type == "checkbox" || Type == "radio" ? "on" : "");
			}
		}

		static string Option(HtmlNode o) { return o.GetAttributeValue("value", null) ?? HtmlEntity.DeEntitize(o.InnerText).Trim(); }

		// A link follows its href; a submit button sends its form with the button's own name and value.
		public void Click()
		{
			Browser.Log.Add("Click " + Node.Name + " " + Type);
			if (Node.Name == "a" && Node.Attributes.Contains("href")) Browser.Navigate(new HttpRequestMessage(HttpMethod.Get, Browser.Resolve(Node.GetAttributeValue("href", ""))));
			else if (Type == "submit" || Type == "image") Submit(Node.Ancestors("form").FirstOrDefault());
		}

		// Events run no page script here; the window records which event was fired at which element.
		public void FireEvent(string eventName)
		{
			Browser.Log.Add("FireEvent " + eventName + " " + Node.Name + " " + Node.GetAttributeValue("name", Node.GetAttributeValue("id", "")));
		}

		void Submit(HtmlNode form)
		{
			if (form == null) return;
			var fields = new List<KeyValuePair<string, string>>();
			foreach (var n in form.Descendants().Where(n => n.Attributes.Contains("name")))
			{
				var e = new Element { Node = n, Browser = Browser };
				var t = e.Type;
				var sent = n == Node || n.Name == "select" || n.Name == "textarea"
					|| n.Name == "input" && (t == "checkbox" || t == "radio" ? n.Attributes.Contains("checked") : !"submit button reset image file".Split().Contains(t));
				if (sent && e.Value != null) fields.Add(new KeyValuePair<string, string>(n.GetAttributeValue("name", ""), e.Value));
			}
			var data = new FormUrlEncodedContent(fields);
			var action = Browser.Resolve(form.GetAttributeValue("action", ""));
			if (form.GetAttributeValue("method", "get").ToLowerInvariant() == "post") Browser.Navigate(new HttpRequestMessage(HttpMethod.Post, action) { Content = data });
			else Browser.Navigate(new HttpRequestMessage(HttpMethod.Get, new UriBuilder(action) { Query = data.ReadAsStringAsync().Result }.Uri));
		}

		internal void Set(string value) { Node.SetAttributeValue("value", value); }
	}

	public class TextField : Element
	{
		public void TypeText(string value) { Browser.Log.Add("TypeText " + Node.GetAttributeValue("name", "") + " " + value); Set(value); }
	}

	public class Button : Element { }

	public class Link : Element { }

	public class SelectList : Element
	{
		// Selects the option whose text is given; the others are unselected.
		public void Select(string text)
		{
			var options = Node.Descendants("option").ToList();
			var o = options.FirstOrDefault(n => HtmlEntity.DeEntitize(n.InnerText).Trim() == text);
			if (o == null) throw new ArgumentException("No option '" + text + "' in the select list");
			foreach (var n in options) n.Attributes.Remove("selected");
			o.SetAttributeValue("selected", "selected");
		}
	}
}
