using System;
using System.IO;
using System.Windows.Forms;
using Brinotia;
using Microsoft.JScript;
using Xunit;
using D = DialogDriver;

public class DialogTests
{
    [Fact]
    public void DialogPickGivesOriginalIndexOrMinusOne()
    {
        string[] fruit = { "pear", "apple", "fig" };
        Assert.Equal(-1, D.Run(() => Lbc.DialogPick("Fruit", "Pick", fruit, true), f => D.Key(f, Keys.Escape)));
        Assert.Equal(2, D.Run(() => Lbc.DialogPick("Fruit", "Pick", fruit, true), f => D.Set(f, "ListBox_Pick", 1), f => D.Key(f, Keys.Enter)));
    }
}
