// Stand-in for WatiN.Core's IDialogHandler and FileDownloadHandler. The file download dialog the IE
// stand-in raises is the download's response; the handler saves its body to the handler's file.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace WatiN.Core.Interfaces
{
	public interface IDialogHandler
	{
		bool HandleDialog(HttpResponseMessage download);
	}
}

namespace WatiN.Core.DialogHandlers
{
	// Each handler takes one download. The waits return when their step is done or the seconds are up.
	public class FileDownloadHandler : WatiN.Core.Interfaces.IDialogHandler
	{
		readonly string file;
		volatile bool handled, completed;

		public FileDownloadHandler(string file) { this.file = file; }

		public bool HandleDialog(HttpResponseMessage download)
		{
			if (handled) return false;
			var output = File.Create(file);
			handled = true;
			Task.Run(async () => { using (download) using (output) await download.Content.CopyToAsync(output); completed = true; });
			return true;
		}

		public void WaitUntilFileDownloadDialogIsHandled(int seconds) { Wait(() => handled, seconds); }
		public void WaitUntilDownloadCompleted(int seconds) { Wait(() => completed, seconds); }

		static void Wait(Func<bool> done, int seconds)
		{
			var end = DateTime.Now.AddSeconds(seconds);
			while (!done() && DateTime.Now < end) Thread.Sleep(Settings.Instance.SleepTime);
		}
	}
}
