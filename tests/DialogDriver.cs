using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Brinotia;

/// <summary>
/// Drives modal dialogs as a user would. Run(show, steps) calls show (which shows a modal form)
/// while a WinForms timer plays the steps: each step runs on the top-most open form once that
/// form is up and no earlier step is still running on it. A step that opens a nested dialog
/// (a click on Browse) is still running, so the next step acts on the nested dialog.
/// Set DIALOG_SHOT=/tmp/x.png to take a screenshot of the screen before the first step.
/// </summary>
public static class DialogDriver
{
	public static T Run<T>(Func<T> show, params Action<Form>[] steps)
	{
		var running = new HashSet<Form>();
		int next = 0;
		Form seen = null;
		Exception error = null;
		DateTime deadline = DateTime.Now.AddSeconds(20);
		var timer = new Timer { Interval = 50 };
		timer.Tick += (s, e) => {
			if (DateTime.Now > deadline) {
				error = error ?? new TimeoutException("dialog still open after step " + next);
				foreach (Form f in Application.OpenForms.Cast<Form>().ToList()) f.Close();
				return;
			}
			Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.IsHandleCreated && f.DialogResult == DialogResult.None);
			// A form counts as up once it was seen on an earlier tick (its Load and Shown are done).
			if (top != seen) { seen = top; return; }
			if (top == null || running.Contains(top) || next >= steps.Length || error != null) return;
			if (next == 0 && Environment.GetEnvironmentVariable("DIALOG_SHOT") != null)
				System.Diagnostics.Process.Start("import", "-window root " + Environment.GetEnvironmentVariable("DIALOG_SHOT")).WaitForExit();
			running.Add(top);
			try { steps[next++](top); }
			catch (Exception ex) { error = ex; top.Close(); }
			finally { running.Remove(top); }
		};
		timer.Start();
		try {
			T result = show();
			if (error != null) throw new Exception("dialog step failed", error);
			Xunit.Assert.Equal(steps.Length, next);
			return result;
		}
		finally { timer.Dispose(); }
	}

	/// <summary>The control called name (Names of an LbcForm, else any child control).</summary>
	public static Control Find(Form form, string name)
	{
		var lbc = form as LbcForm;
		return lbc != null && lbc.Names.Contains(name) ? (Control)lbc.Names[name] : form.Controls.Find(name, true).FirstOrDefault();
	}

	/// <summary>Gives the control a value as a user would: text, list index, number or date.</summary>
	public static void Set(Form form, string name, object value)
	{
		Control c = Find(form, name);
		c.Focus();
		if (c is ListBox) ((ListBox)c).SelectedIndex = (int)value;
		else if (c is NumericUpDown) ((NumericUpDown)c).Value = Convert.ToDecimal(value);
		else if (c is DateTimePicker) ((DateTimePicker)c).Value = (DateTime)value;
		else c.Text = (string)value;
	}

	public static void Click(Form form, string name) { ((Button)Find(form, name)).PerformClick(); }

	/// <summary>A key (Keys.Enter, Keys.Escape) through the dialog-key processing of the focused control and its form.</summary>
	public static void Key(Form form, Keys key)
	{
		Control c = form;
		while (c is ContainerControl && ((ContainerControl)c).ActiveControl != null) c = ((ContainerControl)c).ActiveControl;
		typeof(Control).GetMethod("ProcessDialogKey", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new object[] { key });
	}

	/// <summary>The text of the form's status bar (its last control).</summary>
	public static string Status(Form form) { return ((StatusStrip)form.Controls[form.Controls.Count - 1]).Items[0].Text; }
}
