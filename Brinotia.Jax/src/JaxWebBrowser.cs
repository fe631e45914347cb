/*
 * Drives an Internet Explorer session through WatiN for callers that pass loosely typed script
 * values. Init replaces the global WatiN settings, so it affects every browser and wait that
 * follows it. Most instance helpers end in FindControl, which picks a WatiN finder from an
 * attribute name and then calls the browser's own finder method, named by a string, through
 * reflection. The two download methods register a FileDownloadHandler, navigate or click, wait,
 * and always unregister the handler. Each *_ScriptCode method only returns JScript source text for
 * the matching method and runs nothing.
 */
using System;
using System.IO;
using System.Reflection;
using WatiN.Core;
using WatiN.Core.Interfaces;
using WatiN.Core.DialogHandlers;

namespace Brinotia
{

	/// <summary>
	/// Arguments arrive as Object and are read with JScript rules: Convert.ToBoolean treats null,
	/// "" and 0 as false, and Convert.ToString gives the text form.
	/// </summary>
	[Serializable()]
	public class JaxWebBrowser: WatiN.Core.IE
	{

		//=======================================================
		
		public static void Init() {

			Microsoft.JScript.ScriptStream.WriteLine("40");
			var cfg = new DefaultSettings();
			Microsoft.JScript.ScriptStream.WriteLine("41");
			cfg.AutoCloseDialogs = true;
			cfg.AutoStartDialogWatcher = true;
			cfg.MakeNewIeInstanceVisible = true;
			cfg.SleepTime = 100;
			cfg.WaitForCompleteTimeOut = 300;
			cfg.WaitUntilExistsTimeOut = 300;

			// Assigning Settings.Instance swaps the process-wide settings object, so the values
			// set above apply to all later WatiN work, not just one browser.
			Settings.Instance = cfg;
		}

		/// <summary>
		/// Returns source text only; its commented-out timeout line stays inside the returned text.
		/// </summary>
		public static string Init_ScriptCode() {
			return "static function Init() {\r\nprint(40)\r\nvar cfg = new DefaultSettings()\r\nprint(41)\r\ncfg.AutoCloseDialogs = true\r\ncfg.AutoStartDialogWatcher = true\r\ncfg.MakeNewIeInstanceVisible = true\r\ncfg.SleepTime = 100\r\n// cfg.WaitForCompleteTimeOut = 30\r\ncfg.WaitForCompleteTimeOut = 300\r\ncfg.WaitUntilExistsTimeOut = 300\r\nSettings.Instance = cfg\r\n}";
		}

		//=======================================================

		public virtual bool DownloadUrl(Object sUrl, Object sFile, Object iDialogWait, Object iDownloadWait) {
			// Any falsy argument gets a default here, so a wait of 0 becomes 30 for the dialog and
			// 200 for the download, and a missing URL or file becomes "".
			if (!Microsoft.JScript.Convert.ToBoolean(sUrl, true)) sUrl = "";
			if (!Microsoft.JScript.Convert.ToBoolean(sFile, true)) sFile = "";
			if (!Microsoft.JScript.Convert.ToBoolean(iDialogWait, true)) iDialogWait = 30;
			if (!Microsoft.JScript.Convert.ToBoolean(iDownloadWait, true)) iDownloadWait = 200;
	
			Microsoft.JScript.ScriptStream.WriteLine(Microsoft.JScript.Convert.ToString(sUrl, true));
			Microsoft.JScript.ScriptStream.WriteLine(Microsoft.JScript.Convert.ToString(sFile, true));
			// With no file given the path is "", and the FileInfo constructor throws on an empty
			// path, so a target file is in effect required.
			var oFileInfo = new FileInfo(Microsoft.JScript.Convert.ToString(sFile, true));
			// Creating the folder is harmless if it already exists. Deleting the old file first
			// means the File.Exists result at the end can only come from this download.
			oFileInfo.Directory.Create();
			oFileInfo.Delete();
	
			// The handler gets the full path, so a relative sFile is resolved against the current
			// directory before the save dialog is answered.
			var oDownloadHandler = new FileDownloadHandler(oFileInfo.FullName);
			this.AddDialogHandler(oDownloadHandler);
			try {
				this.GoTo(Microsoft.JScript.Convert.ToString(sUrl, true));
				// System.Convert.ToInt32 also accepts numeric strings, so "45" becomes 45; text
				// that is not a number throws after the page has already been requested.
				oDownloadHandler.WaitUntilFileDownloadDialogIsHandled(Convert.ToInt32(iDialogWait));
				oDownloadHandler.WaitUntilDownloadCompleted(Convert.ToInt32(iDownloadWait));
			} finally {
				// The handler serves this download only; left registered, it would take a later one.
				this.RemoveDialogHandler(oDownloadHandler);
			}
			// The result only shows whether the file is on disk. A wait that throws skips this
			// line, and its exception surfaces once the finally block has removed the handler.
			return File.Exists(Microsoft.JScript.Convert.ToString(sFile, true));
		}

		public static string DownloadUrl_ScriptCode() {
			return "function DownloadUrl(sUrl, sFile, iDialogWait, iDownloadWait):Boolean {\r\nif (!sUrl) var sUrl = ''\r\nif (!sFile) var sFile = ''\r\nif (!iDialogWait) var iDialogWait = 30\r\nif (!iDownloadWait) var iDownloadWait = 200\r\n\r\nprint(sUrl)\r\nprint(sFile)\r\nvar oFileInfo = new FileInfo(sFile);\r\noFileInfo.Directory.Create()\r\noFileInfo.Delete()\r\n\r\nvar oDownloadHandler = new FileDownloadHandler(oFileInfo.FullName)\r\nthis.AddDialogHandler(oDownloadHandler)\r\ntry {\r\nthis.GoTo(sUrl)\r\noDownloadHandler.WaitUntilFileDownloadDialogIsHandled(iDialogWait)\r\noDownloadHandler.WaitUntilDownloadCompleted(iDownloadWait)\r\n}\r\nfinally {\r\nthis.RemoveDialogHandler(oDownloadHandler)\r\n}\r\nreturn File.Exists(sFile)\r\n}";
		}

		/// <summary>
		/// Instead of going to the URL, DownloadLink emulates clicking a download link.
		/// This approach allows you to raise an event (onclick) and handle any cookies that are set
		/// in the process.
		/// </summary>
		public virtual bool DownloadLink(Object sUrl, Object sFile, Object iDialogWait, Object iDownloadWait) {
			// Same defaults as DownloadUrl. Unlike that method, it prints neither the URL nor the
			// file path.
			if (!Microsoft.JScript.Convert.ToBoolean(sUrl, true)) sUrl = "";
			if (!Microsoft.JScript.Convert.ToBoolean(sFile, true)) sFile = "";
			if (!Microsoft.JScript.Convert.ToBoolean(iDialogWait, true)) iDialogWait = 30;
			if (!Microsoft.JScript.Convert.ToBoolean(iDownloadWait, true)) iDownloadWait = 200;
	
			var oFileInfo = new FileInfo(Microsoft.JScript.Convert.ToString(sFile, true));
			oFileInfo.Directory.Create();
			oFileInfo.Delete();
	
			var oDownloadHandler = new FileDownloadHandler(oFileInfo.FullName);
			this.AddDialogHandler(oDownloadHandler);
			try {
				// If no link matches, ClickControl prints a message and returns without throwing,
				// and the waits below then run against a dialog that never appears.
				ClickLinkByUrl(sUrl);
				oDownloadHandler.WaitUntilFileDownloadDialogIsHandled(Convert.ToInt32(iDialogWait));
				oDownloadHandler.WaitUntilDownloadCompleted(Convert.ToInt32(iDownloadWait));
			} finally {
				this.RemoveDialogHandler(oDownloadHandler);
			}
			return File.Exists(Microsoft.JScript.Convert.ToString(sFile, true));
		}

		public static string DownloadLink_ScriptCode() {
			return "function DownloadLink(sUrl, sFile, iDialogWait, iDownloadWait):Boolean {\r\nif (!sUrl) var sUrl = ''\r\nif (!sFile) var sFile = ''\r\nif (!iDialogWait) var iDialogWait = 30\r\nif (!iDownloadWait) var iDownloadWait = 200\r\n\r\nvar oFileInfo = new FileInfo(sFile)\r\noFileInfo.Directory.Create()\r\noFileInfo.Delete()\r\n\r\nvar oDownloadHandler = new FileDownloadHandler(oFileInfo.FullName)\r\nthis.AddDialogHandler(oDownloadHandler)\r\ntry {\r\nClickLinkByUrl(sUrl)\r\noDownloadHandler.WaitUntilFileDownloadDialogIsHandled(iDialogWait)\r\noDownloadHandler.WaitUntilDownloadCompleted(iDownloadWait)\r\n}\r\nfinally {\r\nthis.RemoveDialogHandler(oDownloadHandler)\r\n}\r\nreturn File.Exists(sFile)\r\n}";
		}

		/// <summary>
		/// Always returns null. Whether the click happened is shown only by the printed message.
		/// </summary>
		public virtual Object ClickLinkByUrl(Object sUrl) {
		
			var sControl = "Link";
			var sAttribute = "url";
			ClickControl(sControl, sAttribute, sUrl);
			return null;
		}

		public virtual void SetTextFieldByName(Object sName, Object sValue) {		
			Object txt;
			txt = FindControl("TextField", "name", sName);
			// When Jax.JsIsNull reports the lookup result, a message is printed instead of typing,
			// so a missing field never throws here.
			if(Jax.JsIsNull(txt)) Microsoft.JScript.ScriptStream.WriteLine("TextField not found!");
			else ((TextField)txt).TypeText(Microsoft.JScript.Convert.ToString(sValue, true));
		}

		/// <summary>
		/// The control name must match a public instance method of this browser that takes one
		/// finder, such as TextField, Button, Link or SelectList.
		/// </summary>
		public virtual Object FindControl(Object sControl, Object sAttribute, Object sValue) {
			
			string sMethod = Microsoft.JScript.Convert.ToString(sControl, true);
			string sText = Microsoft.JScript.Convert.ToString(sValue, true);
			
			Object ctl = null;
			try {
				Object oFind;
				// The attribute picks the finder. "url" selects Find.ByUrl, any other non-empty
				// attribute selects Find.By(attribute, value), and null or "" selects
				// Find.ByValue. For example, ("Button", "id", "ok") ends up calling
				// this.Button(Find.By("id", "ok")).
				if (Equals(sAttribute, "url")) oFind = Find.ByUrl(sText);
				else if (Microsoft.JScript.Convert.ToBoolean(sAttribute, true)) oFind = Find.By(Microsoft.JScript.Convert.ToString(sAttribute, true), sText);
				else oFind = Find.ByValue(sText);

				// Reflection lets one method serve every element kind. An unknown method name or a
				// failing finder throws, and the catch below turns that into null.
				ctl = this.GetType().InvokeMember(sMethod, BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance, null, this, new Object[] { oFind });
			}
			catch(Exception) {
				// Every failure ends here, is reported only as "Error", and callers receive null.
				Microsoft.JScript.ScriptStream.WriteLine("Error");
			}
			return ctl;
		}

		public static string SetTextFieldByName_ScriptCode() {
			return "function SetTextFieldByName(sName, sValue) {\r\nvar txt = this.FindControl('TextField', 'name', sName)\r\nif (Jax.JsIsNull(txt)) print('TextField not found!')\r\nelse txt.TypeText(sValue)\r\n}";
		}

		public virtual void SetTextFieldById(Object sId, Object sValue) {
			
			Object txt;
			txt = FindControl("TextField", "id", sId);
			if(Jax.JsIsNull(txt)) Microsoft.JScript.ScriptStream.WriteLine("TextField not found!");
			else ((TextField)txt).TypeText(Microsoft.JScript.Convert.ToString(sValue, true));
		}

		public static string SetTextFieldById_ScriptCode() {
			return "function SetTextFieldById(sId, sValue) {\r\nvar txt = this.FindControl('TextField', 'id', sId)\r\nif (Jax.JsIsNull(txt)) print('TextField not found!')\r\nelse txt.TypeText(sValue)\r\n}";
		}

		public virtual void SetSelectList(Object sAttribute, Object sName, Object sValue, Object sItem) {
			
			var sControl = "SelectList";
			var sl = FindControl(sControl, sAttribute, sValue);
			// Any non-null control is truthy under JScript rules, so the item is selected only
			// when the list was found; otherwise nothing happens and nothing is printed.
			if (Microsoft.JScript.Convert.ToBoolean(sl, true)) ((SelectList)sl).Select(Microsoft.JScript.Convert.ToString(sItem, true));
			}

		public static string SetSelectList_ScriptCode() {
			return "function SetSelectList(sAttribute, sName, sValue, sItem) {\r\nvar sControl = 'SelectList'\r\nvar sl = this.FindControl(sControl, sAttribute, sValue)\r\nif (sl) sl.Select(sItem)\r\n}";
		}

		public virtual void FireEvent(Object sControl, Object sAttribute, Object sValue, Object sEvent) {
			Object ctl;
			ctl = FindControl(sControl, sAttribute, sValue);
			if(Microsoft.JScript.Convert.ToBoolean(ctl, true)) {
				// A result that is a JaxWebBrowser goes back through this overload with
				// Missing.Value for the missing arguments. Any other result is cast to a WatiN
				// Element and given the event name as a string.
				if (ctl is JaxWebBrowser) ((JaxWebBrowser)ctl).FireEvent(sEvent, Missing.Value, Missing.Value, Missing.Value);
				else ((Element)ctl).FireEvent(Microsoft.JScript.Convert.ToString(sEvent, true));
			}
		}

		public static string FireEvent_ScriptCode() {
			return "function FireEvent(sControl, sAttribute, sValue, sEvent) {\r\nvar ctl = this.FindControl(sControl, sAttribute, sValue)\r\nif (ctl) ctl.FireEvent(sEvent)\r\n}";
		}

		public virtual Object ClickButtonByValue(Object sValue) {
			
			var sControl = "Button";
			// A null attribute makes FindControl use Find.ByValue, so the button is matched by its
			// value text.
			Object sAttribute = null;
			ClickControl(sControl, sAttribute, sValue);
			return null;
		}

		public virtual void ClickControl(Object sControl, Object sAttribute, Object sValue) {
			Object ctl;
			ctl = FindControl(sControl, sAttribute, sValue);
			// Any other result is cast to Element. A control name whose finder returns something
			// that is not an Element would fail at this cast.
			if(Jax.JsIsNull(ctl)) Microsoft.JScript.ScriptStream.WriteLine("Control not found!");
			else ((Element)ctl).Click();
		}

		public static string ClickButtonByValue_ScriptCode() {
			return "function ClickButtonByValue(sValue) {\r\nvar sControl = 'Button'\r\nvar sAttribute = null\r\nreturn ClickControl(sControl, sAttribute, sValue)\r\n}";
		}

		public static string ClickControl_ScriptCode() {
			return "function ClickControl(sControl, sAttribute, sValue) {\r\nvar ctl = this.FindControl(sControl, sAttribute, sValue)\r\nif (Jax.JsIsNull(ctl)) print('Control not found!')\r\nelse ctl.Click()\r\n}";
		}

		public virtual Object ClickButtonById(Object sId) {
			
			var sControl = "Button";
			var sAttribute = "id";
			ClickControl(sControl, sAttribute, sId);
			return null;
		}

		public static string ClickButtonById_ScriptCode() {
			return "function ClickButtonById(sId) {\r\nvar sControl = 'Button'\r\nvar sAttribute = 'id'\r\nreturn ClickControl(sControl, sAttribute, sId)\r\n}";
		}

		public static string ClickLinkByUrl_ScriptCode() {
			return "function ClickLinkByUrl(sUrl) {\r\nvar sControl = 'Link'\r\nvar sAttribute = 'url'\r\nreturn ClickControl(sControl, sAttribute, sUrl)\r\n}";
		}

		public virtual Object ClickButtonByName(Object sName) {
			
			var sControl = "Button";
			var sAttribute = "name";
			ClickControl(sControl, sAttribute, sName);
			return null;
		}

		public static string ClickButtonByName_ScriptCode() {
			return "function ClickButtonByName(sName) {\r\nvar sControl = 'Button'\r\nvar sAttribute = 'name'\r\nreturn ClickControl(sControl, sAttribute, sName)\r\n}";
		}

		public static string FindControl_ScriptCode() {
			// The returned script builds a call string and evaluates it, where the C# version
			// above uses reflection; the text is returned unchanged.
			return "function FindControl(sControl, sAttribute, sValue) {\r\nvar s = 'this.' + sControl\r\nif (sAttribute == 'url') s += \"(Find.ByUrl(sValue))\"\r\nelse if (sAttribute) s += \"(Find.By(sAttribute, sValue))\"\r\nelse s += \"(Find.ByValue(sValue))\"\r\n\r\nvar ctl = null\r\ntry {\r\nctl = eval(s, 'unsafe')\r\n}\r\ncatch (e) {\r\nprint('Error')\r\n// print(e.Message)\r\n// Jax.DialogShow('Error', e.description)\r\n}\r\nreturn ctl\r\n}";
		}

		
		#region //======[ CONSTRUCTOR, INITIALIZATION ]========
		private void InitializeComponent()
		{
		}
		/// <summary>
		/// Takes no arguments and adds nothing to the base IE constructor beyond the empty
		/// InitializeComponent call.
		/// </summary>
		public JaxWebBrowser()
		{
			InitializeComponent();
		}
		#endregion
	}
}
