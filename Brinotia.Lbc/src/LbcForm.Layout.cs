using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.JScript;
using Microsoft.JScript.Vsa;
using Microsoft.VisualBasic.Compatibility.VB6;
using Convert = Microsoft.JScript.Convert;

namespace Brinotia
{
	public partial class LbcForm : Form, INeedEngine
	{
		/// <summary>
		/// The form's engine, callable as this.GetEngine() (the INeedEngine one is explicit).
		/// </summary>
		public VsaEngine GetEngine() {
			return ((INeedEngine)this).GetEngine();
		}

		/// <summary>
		/// Index in MainPanel.Controls of the band new controls join: the last one AddBand added.
		/// </summary>
		public virtual Object CurrentBand() {
			return ((Control)this.MainPanel).Controls.Count-1;
		}

		/// <summary>
		/// The last control of the current band, or null (DBNull) when the band is still empty.
		/// </summary>
		public virtual Object CurrentControl() {
			Control Band=((Control)this.MainPanel).Controls[(int)CurrentBand()];
			if(Band.Controls.Count==0) return System.DBNull.Value;
			return Band.Controls[Band.Controls.Count-1];
		}

		public virtual Object CreateHorizontalPanel() {
			return this.CreateFlowPanel(FlowDirection.LeftToRight);
		}

		/// <summary>
		/// A panel that lays its controls out one after another in iDirection and grows to fit them.
		/// </summary>
		public virtual Object CreateFlowPanel(FlowDirection iDirection) {
			FlowLayoutPanel Newbie=new FlowLayoutPanel();
			Newbie.FlowDirection=iDirection;
			Newbie.WrapContents=false;
			Newbie.AutoSize=true;
			Newbie.AutoSizeMode=AutoSizeMode.GrowAndShrink;
			return Newbie;
		}

		public virtual Object MakeCaption(Object sText) {
			VsaEngine Engine=GetEngine();
			object sReturn=sText;
			LateBinding IndexOfCall=new LateBinding("IndexOf");
			IndexOfCall.obj=Convert.ToObject(sText,Engine);
			if(new Equality((int)JSToken.Equal).EvaluateEquality(IndexOfCall.Call(new object[]{"&"},false,false,Engine),-1)) {
				sReturn=Plus.DoOp("&",sText);
			}
			return sReturn;
		}

		public virtual Object MakeAccessibleName(Object sLabel) {
			VsaEngine Engine=GetEngine();
			LateBinding ReplaceCall=new LateBinding("Replace");
			ReplaceCall.obj=Convert.ToObject(sLabel,Engine);
			object sName=ReplaceCall.Call(new object[]{"&",""},false,false,Engine);
			ReplaceCall.obj=Convert.ToObject(sName,Engine);
			return ReplaceCall.Call(new object[]{":",""},false,false,Engine);
		}

		/// <summary>
		/// The class of the control, "_", and the label with spaces as "_": a Button "&amp;Save As"
		/// is "Button_Save_As".
		/// </summary>
		public virtual Object MakeName(Object ctl, Object sLabel) {
			VsaEngine Engine=GetEngine();
			object sType=ctl.GetType().Name;
			object sName=MakeAccessibleName(sLabel);
			LateBinding ReplaceCall=new LateBinding("Replace");
			ReplaceCall.obj=Convert.ToObject(sName,Engine);
			sName=ReplaceCall.Call(new object[]{" ","_"},false,false,Engine);
			return Plus.DoOp(Plus.DoOp(sType,"_"),sName);
		}

		public virtual Label AddLabel(Object sText) {
			Label lbl=new Label();
			sText=MakeLabel(sText);
			lbl.Text=Convert.ToString(sText,true);
			lbl.AccessibleName=Convert.ToString(MakeAccessibleName(sText),true);
			object sName=MakeName(lbl,sText);
			lbl.Name=Convert.ToString(sName,true);
			this.Names[sName]=lbl;
			AddToBand(lbl);
			return lbl;
		}

		public virtual TextBox AddMemo(Object sText, Object bReadOnly) {
			if(!Convert.ToBoolean(sText,true)) sText="";
			TextBox txt=new TextBox();
			txt.Multiline=true;
			txt.ScrollBars=ScrollBars.Vertical;
			txt.ReadOnly=Convert.ToBoolean(bReadOnly,true);
			txt.Width=3*txt.Width;
			txt.Height=6*txt.Height;
			txt.Text=Convert.ToString(sText,true);
			NameAfterLabel(txt,"TextBox_");
			txt.GotFocus+=(System.EventHandler)Delegate.CreateDelegate(typeof(System.EventHandler), this, "HandleGotFocus");
			AddToBand(txt);
			return txt;
		}

		/// <summary>
		/// A list box whose items are checked where aSelect is true for their index in aItems.
		/// </summary>
		public virtual CheckedListBox AddCheckedListBox(Object aItems, Object aSelect, Object bSort, Object iIndex) {
			CheckedListBox lst=new CheckedListBox();
			FillList(lst,aItems,bSort);
			for(int i=0; i<lst.Items.Count; i++) {
				if(Convert.ToBoolean(Pick(aSelect,Support.GetItemData(lst,i)),true)) lst.SetItemChecked(i,true);
			}
			if(new Relational((int)JSToken.GreaterThanEqual).EvaluateRelational(iIndex,0)>=0 && lst.Items.Count!=0) {
				lst.SelectedIndex=(int)Convert.Coerce2(iIndex,TypeCode.Int32,false);
			}
			NameAfterLabel(lst,"CheckedListBox_");
			HookList(lst);
			return lst;
		}

		/// <summary>
		/// A list box where several items can be selected, those where aSelect is true for their
		/// index in aItems; iIndex is the item scrolled to the top.
		/// </summary>
		public virtual ListBox AddMultiListBox(Object aItems, Object aSelect, Object bSort, Object iIndex) {
			ListBox lst=new ListBox();
			lst.SelectionMode=SelectionMode.MultiExtended;
			FillList(lst,aItems,bSort);
			for(int i=0; i<lst.Items.Count; i++) {
				if(Convert.ToBoolean(Pick(aSelect,Support.GetItemData(lst,i)),true)) lst.SetSelected(i,true);
			}
			if(new Relational((int)JSToken.GreaterThanEqual).EvaluateRelational(iIndex,0)>=0 && lst.Items.Count!=0) {
				lst.TopIndex=(int)Convert.Coerce2(iIndex,TypeCode.Int32,false);
			}
			NameAfterLabel(lst,"ListBox_");
			HookList(lst);
			return lst;
		}

		public virtual MaskedTextBox AddMaskedTextBox(Object sText, Object sMask) {
			if(!Convert.ToBoolean(sText,true)) sText="";
			MaskedTextBox txt=new MaskedTextBox();
			txt.Width=2*txt.Width;
			if(Convert.ToBoolean(sMask,true)) txt.Mask=Convert.ToString(sMask,true);
			txt.Text=Convert.ToString(sText,true);
			NameAfterLabel(txt,"MaskedTextBox_");
			txt.GotFocus+=(System.EventHandler)Delegate.CreateDelegate(typeof(System.EventHandler), this, "HandleGotFocus");
			AddToBand(txt);
			return txt;
		}

		/// <summary>
		/// Like AddDatePicker, for the time of day.
		/// </summary>
		public virtual DateTimePicker AddTimePicker(Object dtValue, Object dtMinValue, Object dtMaxValue) {
			DateTimePicker dtp=new DateTimePicker();
			if(Convert.ToBoolean(dtValue,true)) dtp.Value=(DateTime)Convert.Coerce2(dtValue,TypeCode.DateTime,false);
			if(Convert.ToBoolean(dtMinValue,true)) dtp.MinDate=(DateTime)Convert.Coerce2(dtMinValue,TypeCode.DateTime,false);
			if(Convert.ToBoolean(dtMaxValue,true)) dtp.MaxDate=(DateTime)Convert.Coerce2(dtMaxValue,TypeCode.DateTime,false);
			dtp.Format=DateTimePickerFormat.Time;
			dtp.ShowCheckBox=false;
			dtp.ShowUpDown=true;
			NameAfterLabel(dtp,"TimePicker_");
			dtp.GotFocus+=(System.EventHandler)Delegate.CreateDelegate(typeof(System.EventHandler), this, "HandleGotFocus");
			AddToBand(dtp);
			return dtp;
		}

		public virtual ProgressBar AddProgressBar(Object iMinValue, Object iMaxValue, Object iStep) {
			ProgressBar pb=new ProgressBar();
			pb.Width=3*pb.Width;
			pb.Minimum=(int)Convert.Coerce2(iMinValue,TypeCode.Int32,false);
			pb.Maximum=(int)Convert.Coerce2(iMaxValue,TypeCode.Int32,false);
			pb.Step=(int)Convert.Coerce2(iStep,TypeCode.Int32,false);
			NameAfterLabel(pb,"ProgressBar_");
			AddToBand(pb);
			return pb;
		}

		/// <summary>
		/// Finishes the form: a last band with a button for each text of aButtons, then the status
		/// bar (the last control, where SetStatus writes). Load and Shown go to Handler, the form
		/// sizes itself to its controls, and the button at index iFocus (a number) gets the focus.
		/// Init's SuspendLayout ends here.
		/// </summary>
		public virtual Button[] Complete(Object aButtons, Object iFocus) {
			VsaEngine Engine=GetEngine();
			if(!Convert.ToBoolean(aButtons,true)) aButtons=Engine.GetOriginalArrayConstructor().ConstructArray(new object[0]);
			LateBinding ButtonCount=new LateBinding("length");
			ButtonCount.obj=Convert.ToObject(aButtons,Engine);
			Button[] Buttons=new Button[(int)Convert.Coerce2(ButtonCount.GetNonMissingValue(),TypeCode.Int32,false)];
			AddBand();
			for(int i=0; i<Buttons.Length; i++) Buttons[i]=AddButton(Pick(aButtons,i));

			StatusStrip sb=new StatusStrip();
			sb.SizingGrip=false;
			sb.Items.Add(new ToolStripStatusLabel());
			this.Controls.Add(sb);
			// The main panel fills what the menu and status bar leave: docking goes from the last
			// control to the first, so the panel goes first.
			((Control)this.MainPanel).BringToFront();

			this.Load+=(System.EventHandler)Delegate.CreateDelegate(typeof(System.EventHandler), this, "HandleLoad");
			this.Shown+=(System.EventHandler)Delegate.CreateDelegate(typeof(System.EventHandler), this, "HandleShown");
			if(Convert.ToBoolean(this.Dialog,true)) {
				this.FormBorderStyle=FormBorderStyle.FixedDialog;
				this.MaximizeBox=false;
				this.MinimizeBox=false;
				this.ShowInTaskbar=false;
			}
			this.StartPosition=FormStartPosition.CenterScreen;
			this.AutoSize=true;
			this.AutoSizeMode=AutoSizeMode.GrowAndShrink;
			if(String.Equals(Typeof.JScriptTypeof(iFocus),"number")) {
				this.ActiveControl=Buttons[(int)Convert.Coerce2(iFocus,TypeCode.Int32,false)];
			}
			this.ResumeLayout();
			return Buttons;
		}

		public virtual Button[] CompleteWindow(Object aButtons, Object iFocus) {
			this.Dialog=false;
			return Complete(aButtons,iFocus);
		}

		/// <summary>
		/// The first control in Names whose name is sType followed by "_", e.g. "ListBox" finds
		/// "ListBox_City"; null (DBNull) when there is none.
		/// </summary>
		public virtual Object FindControl(Object sType) {
			string sPrefix=Convert.ToString(sType,true)+"_";
			foreach(System.Collections.DictionaryEntry Entry in this.Names) {
				if(Convert.ToString(Entry.Key,true).StartsWith(sPrefix)) return Entry.Value;
			}
			return System.DBNull.Value;
		}

		public virtual Object SetStatus(Object sText) {
			int iIndex=this.Controls.Count-1;
			StatusStrip sb=(StatusStrip)this.Controls[iIndex];
			ToolStripItem lbl=sb.Items[0];
			object sOldStatus=lbl.Text;
			lbl.Text=Convert.ToString(sText,true);
			return sOldStatus;
		}

		/// <summary>
		/// Calls the script function named by Handler with the event name "Click", the button and
		/// the event args.
		/// </summary>
		public virtual void HandleClick(object oSender, System.EventArgs oArgs) {
			CallHandler("Click",oSender,oArgs);
		}

		/// <summary>
		/// The same with "Load", before the form first shows: handlers set their Result here.
		/// </summary>
		public virtual void HandleLoad(object oSender, System.EventArgs oArgs) {
			CallHandler("Load",oSender,oArgs);
		}

		// Handler dispatch as in HandleSelectedIndexChanged: nothing happens when Handler does not
		// evaluate to a function.
		private void CallHandler(string sEvent, object oSender, System.EventArgs oArgs) {
			object bHandler=false;
			try {
				if(string.Equals(Typeof.JScriptTypeof(this.EvaluateInFrame(Handler,sEvent,oSender,oArgs)),"function")) {
					bHandler=true;
				}
			} catch(System.Exception e) {
			}
			if(Convert.ToBoolean(bHandler)) {
				string sCode=Convert.ToString(this.Handler,true)+"(sEvent, oSender, oArgs)";
				this.EvaluateInFrame(sCode,sEvent,oSender,oArgs);
			}
		}

		// this.MainPanel.Controls(CurrentBand()).Controls.Add(ctl)
		private void AddToBand(Control ctl) {
			VsaEngine Engine=GetEngine();
			LateBinding BandList=new LateBinding("Controls");
			BandList.obj=Convert.ToObject(this.MainPanel,Engine);
			LateBinding BandControls=new LateBinding("Controls");
			BandControls.obj=Convert.ToObject(BandList.Call(new object[]{CurrentBand()},false,false,Engine),Engine);
			LateBinding AddCall=new LateBinding("Add");
			AddCall.obj=Convert.ToObject(BandControls.GetNonMissingValue(),Engine);
			AddCall.Call(new object[]{ctl},false,false,Engine);
		}

		// Names ctl as AddListBox does: after the current label ("Label_City" gives sPrefix +
		// "City"), or sPrefix alone; and enters it in Names.
		private void NameAfterLabel(Control ctl, string sPrefix) {
			object sName=sPrefix;
			object lbl=CurrentControl();
			if(!Equality.JScriptEquals(lbl,System.DBNull.Value)) {
				ctl.AccessibleName=((Control)lbl).AccessibleName;
				LateBinding ReplaceCall=new LateBinding("replace");
				ReplaceCall.obj=Convert.ToObject(((Control)lbl).Name,GetEngine());
				sName=ReplaceCall.Call(new object[]{"Label_",sPrefix},false,false,GetEngine());
			}
			ctl.Name=Convert.ToString(sName,true);
			this.Names[sName]=ctl;
		}

		// aItems[i] of a script array.
		private object Pick(object aItems, object i) {
			return LateBinding.CallValue(this,aItems,new object[]{i},false,true,GetEngine());
		}

		// Adds the items of aItems to lst as AddListBox does, each with its index in aItems as
		// item data, then sorts when bSort.
		private void FillList(ListBox lst, object aItems, object bSort) {
			VsaEngine Engine=GetEngine();
			if(!Convert.ToBoolean(aItems,true)) aItems=Engine.GetOriginalArrayConstructor().ConstructArray(new object[0]);
			LateBinding ItemCount=new LateBinding("length");
			ItemCount.obj=Convert.ToObject(aItems,Engine);
			for(int i=0; new Relational((int)JSToken.LessThan).EvaluateRelational(i,ItemCount.GetNonMissingValue())<0; i++) {
				Support.SetItemData(lst,lst.Items.Add(Pick(aItems,i)),i);
			}
			lst.Sorted=Convert.ToBoolean(bSort,true);
		}

		private void HookList(ListBox lst) {
			lst.GotFocus+=(System.EventHandler)Delegate.CreateDelegate(typeof(System.EventHandler), this, "HandleGotFocus");
			lst.SelectedIndexChanged+=(System.EventHandler)Delegate.CreateDelegate(typeof(System.EventHandler), this, "HandleSelectedIndexChanged");
			AddToBand(lst);
		}
	}
}
