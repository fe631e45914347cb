/*
 * Builds a Windows Forms dialog from stacked rows of controls, using JScript runtime conversions
 * and late binding to talk to its panels. Both constructors run Init, which adds a menu strip and
 * a top-down main panel that fills the form, then adds the first row (band) through AddBand. Each
 * Add method turns falsy JScript-style arguments into defaults, adds a label only when label text
 * is given, then creates the control. The controls built here are registered in Names under a key
 * from MakeName and placed in the band that CurrentBand selects.
 */
using System;
using System.Windows.Forms;
using System.Collections.Specialized;
using Microsoft.JScript;
using Microsoft.JScript.Vsa;
using Convert = Microsoft.JScript.Convert;

namespace Brinotia
{
	[
	Serializable()
	]
	public partial class LbcForm : Form, INeedEngine
	{
		public object Dialog=false;
		public object MainPanel=System.DBNull.Value;
		public OrderedDictionary Names=new OrderedDictionary();
		/// <summary>
		/// Starts as an empty JScript object made by its own engine; Init replaces it only when a
		/// truthy dFocusStatus is passed.
		/// </summary>
		public Object FocusStatus=VsaEngine.CreateEngineWithType(typeof(LbcForm).TypeHandle).GetOriginalObjectConstructor().ConstructObject();
		/// <summary>
		/// Starts as an empty JScript array.
		/// </summary>
		public Object IndexStatus=VsaEngine.CreateEngineWithType(typeof(LbcForm).TypeHandle).GetOriginalArrayConstructor().ConstructArray(new object[0]);
		/// <summary>
		/// Init keeps this default name unless a truthy sHandler is supplied.
		/// </summary>
		public Object Handler="OnEvent";
		public Object Result=System.DBNull.Value;
		public Object FocusJump="";
		[NonSerialized]
		private VsaEngine vsaEngine;

		/// <summary>
		/// Passes DBNull for every argument, which Init's falsy checks turn into an empty title
		/// while keeping the default Handler and FocusStatus.
		/// </summary>
		public LbcForm() : this(System.DBNull.Value,System.DBNull.Value,System.DBNull.Value) {
			// Instantiate an LbcForm
		}
		
		public LbcForm(Object sTitle, Object sHandler, Object dFocusStatus) : base() { 
			// Instantiate an LbcForm, passing values for its title, event handler, and status messages
			
			Init(sTitle,sHandler,dFocusStatus);
		}

		public virtual Button AddButton(Object sText) {
			VsaEngine Engine=((INeedEngine)this).GetEngine();
			Button Newbie=null;
			object Key=null;
			
			Newbie=new Button();
			// The texts OK, Cancel and Closing are matched with JScript loose equality and used as
			// they are, while any other text goes through MakeCaption. OK becomes the form's
			// Enter-key button, and Cancel or Closing becomes its Escape-key button.
			if (Equality.JScriptEquals(sText,"OK")) {
				AcceptButton=(IButtonControl)Newbie;
			}
			else if(Equality.JScriptEquals(sText,"Cancel") || Equality.JScriptEquals(sText,"Closing")) {
				CancelButton=(IButtonControl)Newbie;
			}
			else {
				sText=MakeCaption(sText);
			}
			Newbie.Text=Convert.ToString(sText,true);
			Newbie.AccessibleName=Convert.ToString(MakeAccessibleName(sText),true);
			Key=MakeName(Newbie,sText);
			Newbie.Name=Convert.ToString(Key,true);
			// The OrderedDictionary indexer replaces the entry when MakeName returns a key that is
			// already present, instead of throwing.
			Names[Key]=Newbie;
			// CreateDelegate binds by name to instance methods HandleClick and HandleGotFocus on
			// this form, and throws ArgumentException at runtime if no matching
			// EventHandler-shaped method exists.
			Newbie.Click+=(System.EventHandler)Delegate.CreateDelegate(typeof(System.EventHandler), this, "HandleClick");
			Newbie.GotFocus+=(System.EventHandler)Delegate.CreateDelegate(typeof(System.EventHandler), this, "HandleGotFocus");
			// Late-bound chain equal to MainPanel.Controls(CurrentBand()).Controls.Add(Newbie): it
			// indexes the main panel's children by band, then adds the button to that band's
			// controls.
			LateBinding BandList=new LateBinding("Controls");
			BandList.obj=Convert.ToObject(this.MainPanel,Engine);
			LateBinding BandControls=new LateBinding("Controls");
			BandControls.obj=Convert.ToObject(BandList.Call(new object[]{CurrentBand()},false,false,Engine),Engine);
			LateBinding AddCall=new LateBinding("Add");
			AddCall.obj=Convert.ToObject(BandControls.GetNonMissingValue(),Engine);
			AddCall.Call(new object[]{Newbie},false,false,Engine);
			return Newbie;
		}

		/// <summary>
		/// Each band is a horizontal flow panel appended to the main panel's controls. It is
		/// returned so callers can keep a reference.
		/// </summary>
		public virtual Object AddBand() {
			VsaEngine Engine=((INeedEngine)this).GetEngine();
			object BandPanel;
			
			BandPanel=CreateHorizontalPanel();
			LateBinding PanelControls=new LateBinding("Controls");
			PanelControls.obj=Convert.ToObject(this.MainPanel,Engine);
			LateBinding AddCall=new LateBinding("Add");
			AddCall.obj=Convert.ToObject(PanelControls.GetNonMissingValue(),Engine);
			AddCall.Call(new object[]{BandPanel},false,false,Engine);
			return BandPanel;
		}
		
		public virtual Button[] CompleteDialog(Object aButtons, Object iFocus) {
			Button[] Buttons=null;
			
			// Set before Complete runs, so Complete sees the form flagged as a dialog.
			this.Dialog=true;
			Buttons=Complete(aButtons,iFocus);
			return Buttons;
		}

		public virtual DateTimePicker AddDatePickerBox(Object sLabel, Object dtValue, Object dtMinValue, Object dtMaxValue) {
			Label TextLabel=null;
			DateTimePicker InputBox=null;
			
			// Convert.ToBoolean applies JScript truthiness, so null, DBNull, "", 0 and false all
			// count as absent here and are replaced by defaults.
			if(!Convert.ToBoolean(sLabel,true)) {
				sLabel="";
			}
			if(!Convert.ToBoolean(dtValue,true)) {
				dtValue=System.DBNull.Value;
			}
			if(!Convert.ToBoolean(dtMinValue,true)) {
				dtMinValue=System.DBNull.Value;
			}
			if(!Convert.ToBoolean(dtMaxValue,true)) {
				dtMaxValue=System.DBNull.Value;
			}
			if(Convert.ToBoolean(sLabel,true)) {
				TextLabel=AddLabel(sLabel);
			}
			InputBox=AddDatePicker(dtValue,dtMinValue,dtMaxValue);
			return InputBox;
		}
		
		/// <summary>
		/// Follows the same pattern as AddDatePickerBox, with empty text and read-only false as
		/// defaults before AddMemo creates the box.
		/// </summary>
		public virtual TextBox AddMemoBox(Object sLabel, Object sText, Object bReadOnly) {
			Label TextLabel=null;
			TextBox InputBox=null;
			
			if(!Convert.ToBoolean(sLabel,true)) {
				sLabel="";
			}
			if(!Convert.ToBoolean(sText,true)) {
				sText="";
			}
			if(!Convert.ToBoolean(bReadOnly,true)) {
				bReadOnly=false;
			}
			if(Convert.ToBoolean(sLabel,true)) {
				TextLabel=AddLabel(sLabel);
			}
			InputBox=AddMemo(sText,bReadOnly);
			return InputBox;
		}

		public virtual TextBox AddInputBox(Object sLabel, Object sText) {
			Label Label=null;
			TextBox InputBox=null;
			
			if(!Convert.ToBoolean(sLabel,true)) {
				sLabel="";
			}
			if(!Convert.ToBoolean(sText,true)) {
				sText="";
			}
			if(Convert.ToBoolean(sLabel,true)) {
				Label=AddLabel(sLabel);
			}
			InputBox=AddTextBox(sText);
			// Label stays null when no label text was given, so the check fails. Otherwise masking
			// depends on the Name that AddLabel assigned, for example a name ending in Password.
			if(Convert.ToBoolean(Label,true) && Label.Name.EndsWith("Password")) {
				InputBox.UseSystemPasswordChar=true;
			}
			return InputBox;
		}
		
		public virtual CheckedListBox AddMultiCheckBox(Object sLabel, Object aItems, Object aSelect, Object bSort, Object iIndex) {
			VsaEngine Engine=((INeedEngine)this).GetEngine();
			Label Label=null;
			CheckedListBox ListBox=null;
			
			if(!Convert.ToBoolean(sLabel,true)) {
				sLabel="";
			}
			if(!Convert.ToBoolean(aItems,true)) {
				aItems=Engine.GetOriginalArrayConstructor().ConstructArray(new object[0]);
			}
			// With no selection given, Jax.JsInitArray is called with false and the item count
			// read late-bound from aItems. With no items, the count is 0.
			if(!Convert.ToBoolean(aSelect,true)) {
				LateBinding InitArray=new LateBinding("JsInitArray");
				InitArray.obj=Convert.ToObject(typeof(Jax),Engine);
				LateBinding ItemCount=new LateBinding("length");
				ItemCount.obj=Convert.ToObject(aItems,Engine);
				aSelect=InitArray.Call(new object[]{false, ItemCount.GetNonMissingValue()},false,false,Engine);
			}
			if(!Convert.ToBoolean(bSort,true)) {
				bSort=false;
			}
			if(!Convert.ToBoolean(iIndex,true)) {
				iIndex=0;
			}
			if(Convert.ToBoolean(sLabel,true)) {
				Label=AddLabel(sLabel);
			}
			ListBox=AddCheckedListBox(aItems,aSelect,bSort,iIndex);
			return ListBox;
		}

		/// <summary>
		/// sMask gets no default and is handed to AddMaskedTextBox unchanged.
		/// </summary>
		public virtual MaskedTextBox AddMaskedInputBox(Object sLabel, Object sText, Object sMask) {
			Label Label=null;
			MaskedTextBox InputBox=null;
			
			if(!Convert.ToBoolean(sLabel,true)) {
				sLabel="";
			}
			if(!Convert.ToBoolean(sText,true)) {
				sText="";
			}
			if(Convert.ToBoolean(sLabel,true)) {
				Label=AddLabel(sLabel);
			}
			InputBox=AddMaskedTextBox(sText,sMask);
			return InputBox;
		}

		/// <summary>
		/// Follows the same defaulting as AddMultiCheckBox but builds a multi-select ListBox
		/// through AddMultiListBox.
		/// </summary>
		public virtual ListBox AddMultiPickBox(Object sLabel, Object aItems, Object aSelect, Object bSort, Object iIndex) {
			VsaEngine Engine=((INeedEngine)this).GetEngine();
			Label Label=null;
			ListBox ListBox=null;
			
			if(!Convert.ToBoolean(sLabel,true)) {
				sLabel="";
			}
			if(!Convert.ToBoolean(aItems,true)) {
				aItems=Engine.GetOriginalArrayConstructor().ConstructArray(new object[0]);
			}
			if(!Convert.ToBoolean(aSelect,true)) {
				LateBinding InitArray=new LateBinding("JsInitArray");
				InitArray.obj=Convert.ToObject(typeof(Jax),Engine);
				LateBinding ItemCount=new LateBinding("length");
				ItemCount.obj=Convert.ToObject(aItems,Engine);
				aSelect=InitArray.Call(new object[]{false, ItemCount.GetNonMissingValue()},false,false,Engine);
			}
			if(!Convert.ToBoolean(bSort,true)) {
				bSort=false;
			}
			if(!Convert.ToBoolean(iIndex,true)) {
				iIndex=0;
			}
			if(Convert.ToBoolean(sLabel,true)) {
				Label=AddLabel(sLabel);
			}
			ListBox=AddMultiListBox(aItems,aSelect,bSort,iIndex);
			return ListBox;
		}

		public virtual NumericUpDown AddNumericUpDown(Object sText, Object iValue, Object iMinValue, Object iMaxValue) {
			VsaEngine Engine=((INeedEngine)this).GetEngine();
			object Key;
			NumericUpDown Newbie=null;
			
			if(!Convert.ToBoolean(sText,true)) {
				sText="";
			}
			if(!Convert.ToBoolean(iValue,true)) {
				iValue=System.DBNull.Value;
			}
			if(!Convert.ToBoolean(iMinValue,true)) {
				iMinValue=System.DBNull.Value;
			}
			if(!Convert.ToBoolean(iMaxValue,true)) {
				iMaxValue=System.DBNull.Value;
			}
			Newbie=new NumericUpDown();
			// Because 0 is falsy, a minimum, maximum or value of 0 is treated as absent and the
			// control keeps its own default. Minimum and Maximum are set before Value because the
			// Value setter throws when outside the range. For example, value 150 with maximum 200
			// succeeds only because Maximum has already been raised from its default of 100.
			if(Convert.ToBoolean(iMinValue,true)) {
				Newbie.Minimum=(decimal)Convert.Coerce2(iMinValue,TypeCode.Decimal,false);
			}
			if(Convert.ToBoolean(iMaxValue,true)) {
				Newbie.Maximum=(decimal)Convert.Coerce2(iMaxValue,TypeCode.Decimal,false);
			}
			if(Convert.ToBoolean(iValue,true)) {
				Newbie.Value=(decimal)Convert.Coerce2(iValue,TypeCode.Decimal,false);
			}
			Key="NumericUpDown_";
			Newbie.AccessibleName=Convert.ToString(MakeAccessibleName(sText),true);
			Key=MakeName(Newbie,sText);
			Newbie.Name=Convert.ToString(Key,true);
			Names[Key]=Newbie;
			Newbie.GotFocus+=(System.EventHandler)Delegate.CreateDelegate(typeof(System.EventHandler), this, "HandleGotFocus");
			LateBinding BandList=new LateBinding("Controls");
			BandList.obj=Convert.ToObject(this.MainPanel,Engine);
			LateBinding BandControls=new LateBinding("Controls");
			BandControls.obj=Convert.ToObject(BandList.Call(new object[]{CurrentBand()},false,false,Engine),Engine);
			LateBinding AddCall=new LateBinding("Add");
			AddCall.obj=Convert.ToObject(BandControls.GetNonMissingValue(),Engine);
			AddCall.Call(new object[]{Newbie},false,false,Engine);
			return Newbie;
		}
		
		/// <summary>
		/// A single-choice variant that builds an empty JScript array when no items are given and
		/// passes sort and index defaults to AddListBox.
		/// </summary>
		public virtual ListBox AddPickBox(Object sLabel, Object aItems, Object bSort, Object iIndex) {
			Label Label=null;
			ListBox ListBox=null;
			
			if(!Convert.ToBoolean(sLabel,true)) {
				sLabel="";
			}
			if(!Convert.ToBoolean(aItems,true)) {
				aItems=((INeedEngine)this).GetEngine().GetOriginalArrayConstructor().ConstructArray(new object[0]);
			}
			if(!Convert.ToBoolean(bSort,true)) {
				bSort=false;
			}
			if(!Convert.ToBoolean(iIndex,true)) {
				iIndex=0;
			}
			if(Convert.ToBoolean(sLabel,true)) {
				Label=AddLabel(sLabel);
			}
			ListBox=AddListBox(aItems,bSort,iIndex);
			return ListBox;
		}

		/// <summary>
		/// Mirrors AddDatePickerBox and hands the normalized values to AddTimePicker.
		/// </summary>
		public virtual DateTimePicker AddTimePickerBox(Object sLabel, Object dtValue, Object dtMinValue, Object dtMaxValue) {
			Label TextLabel=null;
			DateTimePicker InputBox=null;
			
			if(!Convert.ToBoolean(sLabel,true)) {
				sLabel="";
			}
			if(!Convert.ToBoolean(dtValue,true)) {
				dtValue=System.DBNull.Value;
			}
			if(!Convert.ToBoolean(dtMinValue,true)) {
				dtMinValue=System.DBNull.Value;
			}
			if(!Convert.ToBoolean(dtMaxValue,true)) {
				dtMaxValue=System.DBNull.Value;
			}
			if(Convert.ToBoolean(sLabel,true)) {
				TextLabel=AddLabel(sLabel);
			}
			InputBox=AddTimePicker(dtValue,dtMinValue,dtMaxValue);
			return InputBox;
		}
	
		/// <summary>
		/// Returns JScript source text for the two constructors. In that text, null stands where
		/// the C# code passes DBNull.
		/// </summary>
		public static string ConstructorSource() {
			return "function LbcForm() {\r\n// Instantiate an LbcForm\r\n\r\nthis(null, null, null)\r\n}\nfunction LbcForm(sTitle, sHandler, dFocusStatus) {\r\n// Instantiate an LbcForm, passing values for its title, event handler, and status messages\r\n\r\nthis.Init(sTitle, sHandler, dFocusStatus)\r\n}";
		}

		public virtual void Init(Object sTitle, Object sHandler, Object dFocusStatus) {
			VsaEngine Engine=((INeedEngine)this).GetEngine();

			// Layout is suspended while the menu strip and main panel are added.
			this.SuspendLayout();
			if(!Convert.ToBoolean(sTitle,true)) {
				sTitle="";
			}
			if(!Convert.ToBoolean(sHandler,true)) {
				sHandler=System.DBNull.Value;
			}
			if(!Convert.ToBoolean(dFocusStatus,true)) {
				dFocusStatus=System.DBNull.Value;
			}
			this.Text=Convert.ToString(sTitle,true);
			if(Convert.ToBoolean(sHandler,true)) {
				Handler=sHandler;
			}
			if(Convert.ToBoolean(dFocusStatus,true)) {
				FocusStatus=dFocusStatus;
			}
			this.MainMenuStrip=CreateMainMenu();
			this.Controls.Add(this.MainMenuStrip);
			this.MainPanel=CreateVerticalPanel();
			// A main panel that is a Control is docked directly, and any other object gets Dock
			// set through late binding.
			LateBinding DockTarget=new LateBinding("Dock");
			DockTarget.obj=Convert.ToObject(this.MainPanel,Engine);
			Control PanelControl=DockTarget.obj as Control;
			if(PanelControl!=null) {
				PanelControl.Dock=DockStyle.Fill;
			}
			else {
				DockTarget.SetValue(DockStyle.Fill);
			}
			this.Controls.Add((Control)this.MainPanel);
			// Adding the first band here gives later Add calls a band to place controls into.
			AddBand();
		}
	
		/// <summary>
		/// Docked to the top and marked as a menu bar for accessibility tools.
		/// </summary>
		public virtual MenuStrip CreateMainMenu() {
			MenuStrip Newbie=null;

			Newbie=new MenuStrip();
			Newbie.AccessibleRole=AccessibleRole.MenuBar;
			Newbie.Dock=DockStyle.Top;
			return Newbie;
		}
		
		/// <summary>
		/// Returned as object because CreateFlowPanel's result is used late-bound by callers such
		/// as Init and AddBand.
		/// </summary>
		public virtual Object CreateVerticalPanel() {
			object Newbie;
			
			Newbie=this.CreateFlowPanel(FlowDirection.TopDown);
			return Newbie;
		}

		/// <summary>
		/// Returns JScript source text for Init, which follows the same steps as the C# Init above.
		/// </summary>
		public static string InitSource() {
			return "function Init(sTitle, sHandler, dFocusStatus) {\r\n// Initialize an LbcForm\r\n\r\nthis.SuspendLayout()\r\nif (!sTitle) var sTitle = ''\r\nif (!sHandler) var sHandler = null\r\nif (!dFocusStatus) var dFocusStatus = null\r\nthis.Text = sTitle\r\nif (sHandler) this.Handler = sHandler\r\nif (dFocusStatus) this.FocusStatus = dFocusStatus\r\n\r\nthis.MainMenuStrip = CreateMainMenu()\r\nthis.Controls.Add(this.MainMenuStrip)\r\nthis.MainPanel = CreateVerticalPanel()\r\nthis.MainPanel.Dock = DockStyle.Fill\r\nthis.Controls.Add(this.MainPanel)\r\nthis.AddBand()\r\n}";
		}
	}
}
