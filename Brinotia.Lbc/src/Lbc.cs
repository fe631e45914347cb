using System;
using System.Windows.Forms;
using Microsoft.JScript;
using Convert = Microsoft.JScript.Convert;

namespace Brinotia
{
	/// <summary>
	/// The program's command line and the dialogs callers use, built on LbcForm.
	/// </summary>
	public static partial class Lbc
	{
		/// <summary>
		/// The code file named on the command line (its first argument), "" when none. Set by Init.
		/// </summary>
		public static string CodeFile { get; private set; } = "";

		public static void Init() {
			string[] aArgs=Environment.GetCommandLineArgs();
			CodeFile=aArgs.Length>1 ? aArgs[1] : "";
		}

		/// <summary>
		/// The folder picked in the folder browser that starts at sFolder; "" when cancelled.
		/// (HandleDialogOpenFolder's Browse button calls this, so it is not itself an LbcForm.)
		/// </summary>
		public static string DialogBrowseForFolder(Object sTitle, Object sFolder) {
			using(FolderBrowserDialog dlg=new FolderBrowserDialog()) {
				dlg.Description=Convert.ToString(sTitle,true);
				dlg.SelectedPath=Convert.ToString(sFolder,true);
				return dlg.ShowDialog()==DialogResult.OK ? dlg.SelectedPath : "";
			}
		}

		/// <summary>
		/// A folder typed in a box or found with Browse (HandleDialogOpenFolder: OK on a missing
		/// folder offers to create it); "" when cancelled.
		/// </summary>
		public static string DialogOpenFolder(Object sTitle, Object sFolder) {
			LbcForm dlg=new LbcForm(sTitle,"this.HandleDialogOpenFolder",System.DBNull.Value);
			dlg.AddInputBox("Folder",sFolder);
			dlg.CompleteDialog(ScriptArray(dlg,"OK","Browse","Cancel"),System.DBNull.Value);
			return Convert.ToString(Show(dlg),true);
		}

		/// <summary>
		/// "Y" or "N" for the button pressed, "" when cancelled; sDefault ("Y" or "N") has the focus.
		/// </summary>
		public static string DialogConfirm(Object sTitle, Object sMessage, Object sDefault) {
			LbcForm dlg=new LbcForm(sTitle,System.DBNull.Value,System.DBNull.Value);
			dlg.AddMemoBox("",sMessage,true);
			object iFocus=Equality.JScriptEquals(sDefault,"Y") ? (object)0 : Equality.JScriptEquals(sDefault,"N") ? (object)1 : System.DBNull.Value;
			Button[] aButtons=dlg.CompleteDialog(ScriptArray(dlg,"Yes","No","Cancel"),iFocus);
			aButtons[0].DialogResult=DialogResult.Yes;
			aButtons[1].DialogResult=DialogResult.No;
			DialogResult iResult=dlg.ShowDialog();
			dlg.Dispose();
			return iResult==DialogResult.Yes ? "Y" : iResult==DialogResult.No ? "N" : "";
		}

		public static void DialogShow(Object sTitle, Object sMessage) {
			LbcForm dlg=new LbcForm(sTitle,System.DBNull.Value,System.DBNull.Value);
			dlg.AddMemoBox("",sMessage,true);
			dlg.CompleteDialog(ScriptArray(dlg,"OK"),System.DBNull.Value)[0].DialogResult=DialogResult.OK;
			dlg.ShowDialog();
			dlg.Dispose();
		}

		/// <summary>
		/// The text entered, null when cancelled.
		/// </summary>
		public static string DialogInput(Object sTitle, Object sLabel, Object sValue) {
			LbcForm dlg=new LbcForm(sTitle,System.DBNull.Value,System.DBNull.Value);
			TextBox txt=dlg.AddInputBox(sLabel,sValue);
			dlg.CompleteDialog(ScriptArray(dlg,"OK","Cancel"),System.DBNull.Value)[0].DialogResult=DialogResult.OK;
			string sResult=dlg.ShowDialog()==DialogResult.OK ? txt.Text : null;
			dlg.Dispose();
			return sResult;
		}

		/// <summary>
		/// The index in aItems of the item picked (also when shown sorted), -1 when cancelled.
		/// </summary>
		public static int DialogPick(Object sTitle, Object sLabel, string[] aItems, Object bSort) {
			LbcForm dlg=new LbcForm(sTitle,"this.HandleDialogPick",System.DBNull.Value);
			dlg.AddPickBox(sLabel,ScriptArray(dlg,System.Array.ConvertAll<string,object>(aItems,s => s)),bSort,System.DBNull.Value);
			dlg.CompleteDialog(ScriptArray(dlg,"OK","Cancel"),System.DBNull.Value);
			return System.Convert.ToInt32(Show(dlg));
		}

		/// <summary>
		/// The time set, null when cancelled.
		/// </summary>
		public static DateTime? DialogTimePicker(Object sTitle, Object sLabel, Object dtValue) {
			LbcForm dlg=new LbcForm(sTitle,"this.HandleDialogTimePicker",System.DBNull.Value);
			dlg.AddTimePickerBox(sLabel,dtValue,System.DBNull.Value,System.DBNull.Value);
			dlg.CompleteDialog(ScriptArray(dlg,"OK","Cancel"),System.DBNull.Value);
			object dtResult=Show(dlg);
			return dtResult is DateTime ? (DateTime?)dtResult : null;
		}

		// A script array of aValues in dlg's engine.
		static ArrayObject ScriptArray(LbcForm dlg, params object[] aValues) {
			return dlg.GetEngine().GetOriginalArrayConstructor().ConstructArray(aValues);
		}

		// Shows dlg modally and returns the Result its handler left.
		static object Show(LbcForm dlg) {
			dlg.ShowDialog();
			dlg.Dispose();
			return dlg.Result;
		}
	}
}
