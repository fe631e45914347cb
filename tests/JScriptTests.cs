using System;
using System.Text;
using System.Windows.Forms;
using Microsoft.JScript;
using Microsoft.JScript.Vsa;
using Xunit;
using JSConvert = Microsoft.JScript.Convert;

public class JScriptTests
{
    public class Owner { public string Title = "owner"; public static string Shout(object s) { return s + "!"; } }

    static readonly VsaEngine engine = VsaEngine.CreateEngine();

    static JScriptTests()
    {
        foreach (string ns in new[] { "System", "System.Text", "System.IO", "System.Windows.Forms" }) Import.JScriptImport(ns, engine);
    }

    static object Eval(string code) { return Microsoft.JScript.Eval.JScriptEvaluate(code, engine); }

    static object InFrame(object thisob, object[] locals, string code, out object[] after)
    {
        StackFrame.PushStackFrameForMethod(thisob, new[] { new JSLocalField("a", typeof(object).TypeHandle, 0), new JSLocalField("b", typeof(object).TypeHandle, 1) }, engine);
        try
        {
            object[] vars = ((StackFrame)engine.ScriptObjectStackTop()).localVars;
            locals.CopyTo(vars, 0);
            object r = Microsoft.JScript.Eval.JScriptEvaluate(code, engine);
            after = ((StackFrame)engine.ScriptObjectStackTop()).localVars;
            return r;
        }
        finally { engine.PopScriptObject(); }
    }

    [Fact]
    public void EvaluationGivesLastStatementValueAndKeepsTopLevelVars()
    {
        Assert.Same(engine, VsaEngine.CreateEngineWithType(typeof(JScriptTests).TypeHandle));
        Assert.Equal(3.0, Eval("var t1 = 1; t1 + 2"));
        object none = Eval("var t1s = 'ab'");
        Assert.Equal("undefined", Typeof.JScriptTypeof(none));
        Assert.Equal("undefined", none.ToString());
        Assert.Equal("AB", Eval("t1s.toUpperCase()"));
        Eval("function t1f(x) { return x * t1 }");
        Assert.Equal(6.0, Eval("t1f(6)"));
        Assert.Equal("function", Typeof.JScriptTypeof(Eval("t1f")));
    }

    [Fact]
    public void FrameLocalsAndThisResolveAndWritesGoBack()
    {
        object[] after;
        Assert.Equal("x1", InFrame(new Owner(), new object[] { "x", 1.0 }, "b = b + 1; a + (b - 1)", out after));
        Assert.Equal(2.0, after[1]);
        Assert.Equal("owner!", InFrame(new Owner(), new object[] { null, null }, "Shout(Title)", out after));
        Assert.Equal("owner", InFrame(new Owner(), new object[] { null, null }, "this.Title", out after));
        InFrame(new Owner(), new object[] { "in", null }, "function t2f() { return typeof a } var t2v = a", out after);
        Assert.Equal("undefined", Eval("t2f()"));
        Assert.Equal("in", Eval("t2v"));
        Assert.True(Microsoft.JScript.Binding.IsMissing(((IActivationObject)engine.ScriptObjectStackTop()).GetMemberValue("t2none", 0)));
    }

    [Fact]
    public void ImportedAndRootNamespacesNameTypes()
    {
        Assert.Equal(typeof(string), Eval("System.String"));
        Assert.Equal(typeof(StringBuilder), Eval("StringBuilder"));
        Assert.Equal("a-2", Eval("String.Format('{0}-{1}', 'a', 2)"));
        Assert.Equal("hi", Eval("import System.Xml;\r\nvar t3 = new XmlDocument(); t3.LoadXml('<a>hi</a>'); t3.DocumentElement.InnerText"));
    }

    [Fact]
    public void DotNetObjectsWorkFromScript()
    {
        Assert.Equal("xy1.5", Eval("new StringBuilder('x').Append('y').Append(1.5).ToString()"));
        Assert.Equal(2.0, Eval("var t4 = new Form(); t4.Controls.Add(new Button()); t4.Controls.Add(new Label()); t4.Controls.Count"));
        Assert.Equal("Label", Eval("t4.Controls[1].GetType().Name"));
        Assert.Equal(1.0, Eval("var t4n = 0; var t4b = new Button(); t4b.add_TextChanged(function (s, e) { t4n++ }); t4b.Text = 'z'; t4n"));
        Assert.Equal(SelectionMode.MultiSimple, Eval("var t4l = new ListBox(); t4l.SelectionMode = SelectionMode.MultiSimple; t4l").GetType().GetProperty("SelectionMode").GetValue(Eval("t4l")));
        Assert.Equal("b|3|B", Eval("var t4s = 'a,b'.Split(','); t4s[1] + '|' + 'abc'.Length + '|' + 'b'.ToUpper()"));
        Assert.Equal(true, Eval("Keys.Enter == 13 && File.Exists('/') === false"));
    }

    [Theory]
    [InlineData(null, false)] [InlineData("", false)] [InlineData("0", true)] [InlineData(0.0, false)] [InlineData(double.NaN, false)] [InlineData(2, true)]
    public void TruthinessFollowsJavaScript(object v, bool want) { Assert.Equal(want, JSConvert.ToBoolean(v, true)); }

    [Fact]
    public void OperatorsFollowJavaScript()
    {
        Assert.True(Equality.JScriptEquals(null, DBNull.Value));
        Assert.True(Equality.JScriptEquals(Eval("undefined"), null));
        Assert.True(Equality.JScriptEquals(1, "1") && Equality.JScriptEquals(true, 1.0));
        Assert.False(Equality.JScriptEquals(0, null));
        Assert.False(new Equality((int)JSToken.Equal).EvaluateEquality("a", "b"));
        Assert.True(StrictEquality.JScriptStrictEquals(1, 1.0));
        Assert.False(StrictEquality.JScriptStrictEquals(1, "1"));
        Assert.False(StrictEquality.JScriptStrictEquals(null, Eval("undefined")));
        Assert.True(new Relational(58).EvaluateRelational(2, 10) < 0);
        Assert.True(new Relational(58).EvaluateRelational("2", "10") > 0);
        Assert.False(new Relational(58).EvaluateRelational(0, Eval("undefined")) < 0);
        Assert.False(new Relational(60).EvaluateRelational(double.NaN, 0) >= 0);
        Assert.Equal("a1", Plus.DoOp("a", 1));
        Assert.Equal(3.5, Plus.DoOp(1, 2.5));
        Assert.Equal("number|string|object|function|function|object", string.Join("|", Typeof.JScriptTypeof(1), Typeof.JScriptTypeof('c'),
            Typeof.JScriptTypeof(DBNull.Value), Typeof.JScriptTypeof(typeof(Form)), Typeof.JScriptTypeof(Eval("Math.max")), Typeof.JScriptTypeof(Eval("[]"))));
        Assert.Equal(1, JSConvert.ToInt32(4294967297.0));
        Assert.Equal(2.5m, JSConvert.Coerce2("2.5", TypeCode.Decimal, false));
    }

    [Fact]
    public void LateBindingReachesDotNetMembersAndScriptValues()
    {
        Panel panel = new Panel(); FlowLayoutPanel band = new FlowLayoutPanel(); panel.Controls.Add(band);
        Assert.Same(band, new LateBinding("Controls", panel).Call(new object[] { 0.0 }, false, false, engine));
        new LateBinding("Add", new LateBinding("Controls", band).GetNonMissingValue()).Call(new object[] { new Button() }, false, false, engine);
        Assert.Single(band.Controls);
        TextBox box = (TextBox)LateBinding.CallValue2(typeof(TextBox), null, new object[0], true, false, engine);
        new LateBinding("Width", box).SetValue(120.0);
        Assert.Equal(120, box.Width);
        Assert.Equal("ListBox_City", new LateBinding("replace", "Label_City").Call(new object[] { "Label_", "ListBox_" }, false, false, engine));
        Assert.Equal(-1.0, new LateBinding("indexOf", "abc").Call(new object[] { ":" }, false, false, engine));

        ArrayObject list = engine.GetOriginalArrayConstructor().ConstructArray(new object[0]);
        LateBinding.CallValue(list, new LateBinding("push", list).GetNonMissingValue(), new object[] { 7 }, false, false, engine);
        Assert.Equal(1.0, new LateBinding("length", list).GetNonMissingValue());
        Assert.Equal(7.0, LateBinding.CallValue(null, list, new object[] { 0.0 }, false, true, engine));
        Assert.Equal("7", LateBinding.CallValue2(Eval("(function (l) { return l.join() })"), null, new object[] { list }, false, false, engine));

        object status = Eval("({ Button_OK: 'Press OK' })");
        Assert.Equal("Press OK", LateBinding.CallValue(null, status, new object[] { "Button_OK" }, false, true, engine));
        Assert.Equal("undefined", Typeof.JScriptTypeof(LateBinding.CallValue(null, status, new object[] { "X" }, false, true, engine)));
    }

    [Fact]
    public void ErrorsCarryTheScriptMessage()
    {
        JScriptException e = Assert.Throws<JScriptException>(() => Eval("t7none + 1"));
        Assert.Contains("t7none", e.Message);
        Assert.Equal(e.Message, new LateBinding("description", Try.JScriptExceptionValue(e, engine)).GetNonMissingValue());
        Assert.Equal("boom", Assert.Throws<JScriptException>(() => Eval("throw new Error('boom')")).Message);
        Exception io = Assert.ThrowsAny<Exception>(() => new LateBinding("ReadAllText", typeof(System.IO.File)).Call(new object[] { "/t7/none" }, false, false, engine));
        Assert.Equal(io.Message, new LateBinding("message", Try.JScriptExceptionValue(io, engine)).GetNonMissingValue());
        Assert.Equal(io.Message, Eval("try { File.ReadAllText('/t7/none') } catch (e) { e.description }"));
    }
}
