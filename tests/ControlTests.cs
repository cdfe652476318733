/*
 * Tests Module1's native entry points for hosted WinForms controls: combo box, formula box, text
 * boxes, list view and SCPI edit box, plus event sinks and extension-object hosts. Each creator
 * returns a void* that is a GCHandle pointer, and Target<T> resolves it so the assertions can
 * inspect the managed object directly. The tests pass the same pointer back to setters and
 * getters, then release it with ReleaseDotNetObject, ReleaseWWGCHandlePointer or
 * ReleaseActiporResource. Native makes unmanaged strings and handles, and Native.Take turns
 * returned sbyte* strings into strings. Addin and PanelAddin are loaded by type name and assembly
 * path into ExVeeObjectHost, and Addin's typed properties serve as terminals that Vdc reads back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;
using Agilent.Vee.ActiveDocView;
using Agilent.Vee.UIControls;
using Agilent.Vee.VeerunInterop;
using Agilent.Vee.Win32Interop;
using Xunit;

public unsafe class ControlTests
{
    /// <summary>
    /// Appends one word to Calls for each lifecycle call, so their order can be checked. The
    /// properties are terminals whose type codes run 1 to 9 in declaration order in the Vdc test;
    /// Calls is a field, and the terminal type query returns -1 for it.
    /// </summary>
    public class Addin
    {
        public string Calls = "";
        public void PreRun() => Calls += "PreRun ";
        public void Execute() => Calls += "Execute ";
        public void PostRun() => Calls += "PostRun ";
        public void ShowHelp() => Calls += "ShowHelp";
        public byte B { get; set; } = 7;
        public short[] S { get; set; } = { -1, 2 };
        public ushort[] W { get; set; } = { 65535 };
        public int[,] I { get; set; } = { { 1, 2, 3 }, { 4, 5, 6 } };
        public long[] L { get; set; } = { long.MinValue };
        public float[] F { get; set; } = { 1.5f };
        public double[] D { get; set; } = { 2.25, -3 };
        public string[] Text { get; set; } = { "a", "bc" };
        public bool[] Flags { get; set; } = { true, false };
    }

    /// <summary>
    /// A control add-in; its print-to-bitmap output is checked pixel by pixel for the Teal
    /// background.
    /// </summary>
    public class PanelAddin : Panel
    {
        public PanelAddin() => BackColor = Color.Teal;
    }

    /// <summary>
    /// The native pointers are GCHandle IntPtr values; FromIntPtr recovers the object without
    /// freeing the handle.
    /// </summary>
    static T Target<T>(void* handle) => (T)GCHandle.FromIntPtr((IntPtr)handle).Target;

    /// <summary>
    /// The host loads the add-in from its full type name and the path of its assembly file.
    /// </summary>
    static void* CreateAddinHost(Native n) =>
        Module1.EvoHostControlCreate(n.Str(typeof(Addin).FullName), n.Str(typeof(Addin).Assembly.Location));

    /// <summary>
    /// Allocates a handle to a new object, hands it straight to ReleaseWWGCHandlePointer, and keeps
    /// only a weak reference to check whether the object was collected.
    /// </summary>
    static WeakReference Released()
    {
        object o = new object();
        Module1.ReleaseWWGCHandlePointer(GCHandle.ToIntPtr(GCHandle.Alloc(o)).ToPointer());
        return new WeakReference(o);
    }

    [Fact]
    public void ComboBoxAndAnyHostedWindow()
    {
        using (Native n = new Native())
        {
            void* hwnd;
            // Writes the window handle into hwnd. The next four values become ParentHandle, ViewId
            // and Location, as asserted below.
            void* combo = Module1.DotNetComboBoxCreate(&hwnd, (void*)1, (void*)2, 3, 4, 120, 20);
            var c = Target<DotNetComboBox>(combo);
            Assert.Equal(((IntPtr)1, (IntPtr)2, new Point(3, 4)), (c.ParentHandle, c.ViewId, c.Location));
            // GetDotNetWindowHandle returns the same HWND that was written to hwnd, which is the
            // control's own Handle.
            Assert.True(Module1.GetDotNetWindowHandle(combo) == hwnd && hwnd == c.Handle.ToPointer());
            Module1.DotNetComboBoxAddValue(combo, n.Str("Off"));
            Module1.DotNetComboBoxAddValue(combo, n.Str("On"));
            Module1.DotNetComboBoxSetCurrentValue(combo, n.Str("On"));
            // Read-only on a combo box shows up as Enabled false.
            Module1.DotNetComboBoxSetReadonly(combo, true);
            Module1.SetDotNetComboBoxBackgroundColor(combo, 1, 2, 3);
            Assert.Equal(new object[] { "Off", "On" }, c.Items.Cast<object>());
            Assert.Equal(("On", false, Color.FromArgb(1, 2, 3)), (c.SelectedItem, c.Enabled, c.BackColor));
            Module1.DotNetComboBoxClearAllValues(combo);
            Assert.Empty(c.Items);
            // A null combo throws ArgumentNullException, and so does a valid combo given a null
            // value.
            Assert.Throws<ArgumentNullException>(() => Module1.DotNetComboBoxAddValue(null, null));
            IntPtr h = (IntPtr)combo;
            Assert.Throws<ArgumentNullException>(() => Module1.DotNetComboBoxAddValue((void*)h, null));

            // Bounds set both Location and Width.
            Module1.SetDotNetWindowBounds(combo, 5, 6, 70, 30);
            Assert.Equal((new Point(5, 6), 70), (c.Location, c.Width));
            // A 30-point font is set first so that the reset by a null font handle is visible; the
            // size then equals that of Font.FromHfont(IntPtr.Zero).
            c.Font = new Font(FontFamily.GenericSerif, 30);
            Module1.SetDotNetWindowFont(combo, null);
            Assert.Equal(Font.FromHfont(IntPtr.Zero).Size, c.Font.Size);
            // Both a null pointer and a handle to a string rather than a control give a null
            // window handle.
            Assert.True(Module1.GetDotNetWindowHandle(null) == null && Module1.GetDotNetWindowHandle(n.Handle("text")) == null);

            Module1.ReleaseDotNetObject(combo);
            Module1.ReleaseDotNetObject(null);
            WeakReference released = null;
            // Runs on a finished thread so that no frame of this method can keep the object alive
            // when GC.Collect runs; the object is then collected, so the release freed the handle.
            Thread thread = new Thread(() => released = Released());
            thread.Start();
            thread.Join();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Assert.False(released.IsAlive);
            Assert.Throws<ArgumentNullException>(() => Module1.ReleaseWWGCHandlePointer(null));
        }
    }

    [Fact]
    public void FormulaBoxEditingAndIntelliPrompt()
    {
        using (Native n = new Native())
        {
            void* hwnd;
            // With this flag pattern the box starts with only a vertical scroll bar and TextOnly
            // set.
            void* box = Module1.GetDotNetFormulaBox(&hwnd, null, (void*)2, 0, 0, 200, 40, false, true, false, false);
            var f = Target<DotNetFormulaBox>(box);
            Assert.Equal((ScrollBarType.Vertical, true), (f.ScrollBarType, f.TextOnly));
            Module1.SetDotNetFormulaText(box, n.Str("a+b"));
            f.Select(2, 1);
            // With "a+b" and "b" selected from index 2, the head "sin(" goes in before the
            // selection, which stays on "b": the text becomes "a+sin(b".
            Module1.AddIntelliPromptEquationHead(box, n.Str("sin("));
            Assert.Equal(("a+sin(b", "b"), (f.Text, f.SelectedText));
            // Replacing the selection makes undo available; after undo, redo is available, and
            // after redo it is not.
            f.SelectedText = "x";
            Assert.True(Module1.GetDotNetFormulaCanUndo(box));
            Module1.DotNetFormulaUndo(box);
            Assert.True(Module1.GetDotNetFormulaCanRedo(box));
            Module1.DotNetFormulaRedo(box);
            Assert.False(Module1.GetDotNetFormulaCanRedo(box));

            // Takes the background RGB and then the foreground RGB.
            Module1.SetDotNetFormulaReadonly(box, true, 1, 2, 3, 4, 5, 6);
            // Turning the horizontal bar on next to the existing vertical one gives Both.
            Module1.ShowDotNetFormulaHScrollBar(box, true);
            Module1.ShowDotNetFormulaMatchingBrackets(box, true);
            Assert.Equal((true, Color.FromArgb(1, 2, 3), Color.FromArgb(4, 5, 6)), (f.ReadOnly, f.BackColor, f.ForeColor));
            Assert.Equal((ScrollBarType.Both, true), (f.ScrollBarType, f.BracketHighlightingVisible));

            // The tip is HTML-escaped: "<" becomes "&lt;" and "&" becomes "&amp;".
            Module1.AddIntelliPromptInfoTip(box, n.Str("sin(x<y & z)"));
            Assert.Equal("sin(x&lt;y &amp; z)", f.IntelliPrompt.ParameterInfo.Info.Single());
            // With no member item selected this call does not throw; once an item is selected, it
            // receives the escaped description.
            Module1.AddIntelliPromptMemberItemDescription(box, n.Str("no item selected"));
            f.IntelliPrompt.MemberList.SelectedItem = new IntelliPromptMemberListItem("sin", 1, null);
            Module1.AddIntelliPromptMemberItemDescription(box, n.Str("<real>"));
            Assert.Equal("&lt;real&gt;", f.IntelliPrompt.MemberList.SelectedItem.Description);
            // The indicator is added so that HideDotNetFormulaErrorTips visibly removes it.
            f.Document.LineIndicators.Add("error");
            Module1.HideDotNetFormulaErrorTips(box);
            Module1.HideDotNetFormulaIntelliWindows(box);
            Assert.Empty(f.Document.LineIndicators);
            Assert.True(f.IntelliPrompt.ParameterInfo.Hidden && f.IntelliPrompt.MemberList.Aborted);
            Assert.False(Module1.GetDotNetFormulaCanUndo(null) || Module1.GetDotNetFormulaCanRedo(null));

            // Disposes the control; the GCHandle is still freed separately afterwards.
            Module1.ReleaseActiporResource(box);
            Assert.True(f.IsDisposed);
            Module1.ReleaseWWGCHandlePointer(box);
        }
    }

    [Fact]
    public void MemberListPoolAddedSortedWithoutDuplicates()
    {
        using (Native n = new Native())
        {
            void* hwnd;
            void* box = Module1.GetDotNetFormulaBox(&hwnd, null, null, 0, 0, 200, 40, false, true, false, false);
            var list = Target<DotNetFormulaBox>(box).IntelliPrompt.MemberList;
            // Tuples hold text, description, insert text and image index. Two pairs differ only in
            // case, Alpha/alpha and beta/BETA.
            var pool = new[] { ("beta", "B<1>", null, 4), ("Cos", "cosine", "cos(", 1), ("Alpha", "first", null, 1),
                ("alpha", "local", null, 21), ("BETA", "second", null, 4) };
            // Sizes the pool for five items; the loop writes each one through
            // memberListPoolNextItem and advances it.
            Module1.SetupIntelliPromptMemberListPool(pool.Length);
            foreach (var (text, description, insert, image) in pool)
            {
                *Module1.memberListPoolNextItem++ = new _IntelliPromptMemberListPoolItem
                {
                    pszText = n.Str(text), pszDescription = n.Str(description),
                    pszInsertText = insert == null ? null : n.Str(insert), imageIndex = image
                };
            }
            // A null box leaves the pool in place; a real box consumes the pool and clears it.
            Module1.AddIntelliPromptMemberList(null);
            Assert.True(Module1.memberListPool != null);
            Module1.AddIntelliPromptMemberList(box);
            Assert.True(Module1.memberListPool == null);
            // One item remains per case-insensitive text, in case-insensitive order. The surviving
            // alpha carries "local"/21, and the surviving beta carries its description escaped to
            // "B&lt;1&gt;". A null insert text stays null.
            Assert.Equal(new[] { ("alpha", "local", null, 21), ("beta", "B&lt;1&gt;", null, 4), ("Cos", "cosine", "cos(", 1) },
                list.Select(i => (i.Text, i.Description, i.InsertText, i.ImageIndex)));
            // The pool is now null, so a second call adds nothing.
            Module1.AddIntelliPromptMemberList(box);
            Assert.Equal(3, list.Count);
            Module1.ReleaseWWGCHandlePointer(box);
        }
    }

    [Fact]
    public void TextBoxesTakeTextRtfAndFiles()
    {
        using (Native n = new Native())
        {
            void* hwnd;
            void* rich = Module1.GetDotNetTextBox(&hwnd, null, (void*)3, 0, 0, 200, 100, false, false, false, false);
            var r = Target<DotNetTextBox>(rich);
            // RTF input is taken as rich text: the visible text is "rich words" plus a trailing
            // newline, and IsOldStyle stays false.
            Module1.SetDotNetWindowText(rich, n.Str(@"{\rtf1\ansi rich words}"));
            Assert.Equal(("rich words", false), (r.Text.TrimEnd('\n'), r.IsOldStyle));
            Module1.SetDotNetWindowText(rich, n.Str("old words"));
            Assert.Equal("old words", r.Text);
            // .NET refuses non-RTF text (Module1 then marks the box old style); Mono's RichTextBox takes it.
            r.IsOldStyle = true;
            // A font reset on an old-style box clears IsOldStyle and copies Rtf into VeeModel.
            Module1.SetDotNetTextBoxFont(rich, null);
            Assert.Equal((r.Rtf, false), (r.VeeModel, r.IsOldStyle));
            // A rich box made read-only loses its border; the plain box below keeps Fixed3D.
            Module1.SetDotNetTextBoxReadonly(rich, true, 1, 2, 3, 4, 5, 6);
            Assert.Equal((true, BorderStyle.None, Color.FromArgb(1, 2, 3), Color.FromArgb(4, 5, 6)), (r.ReadOnly, r.BorderStyle, r.BackColor, r.ForeColor));

            void* plain = Module1.GetDotNetTextBox(&hwnd, null, null, 0, 0, 200, 100, true, true, false, false);
            var p = Target<DotNetTextBox>(plain);
            Module1.SetDotNetWindowText(plain, n.Str("ab"));
            // The caret sits between "a" and "b": "X" goes in, then the file's "Y", giving "aXYb".
            p.Select(1, 0);
            Module1.InsertDotNetTextBox(plain, n.Str("X"));
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "Y");
            Module1.InsertDotNetTextBoxWithFile(plain, n.Str(file));
            File.Delete(file);
            // The file is gone by now, so the insert is reported through
            // VeerunNativeMethods.Reports with the path in the title, and the text stays
            // unchanged.
            Module1.InsertDotNetTextBoxWithFile(plain, n.Str(file));
            Assert.Contains(file, VeerunNativeMethods.Reports.Last().Title);
            // Copies the current Text into VeeModel.
            Module1.DotNetTextBoxUpdateVEEModel(plain);
            Assert.Equal(("aXYb", "aXYb"), (p.Text, p.VeeModel));

            Module1.SetDotNetTextBoxReadonly(plain, true, 0, 0, 0, 0, 0, 0);
            // Turning the horizontal bar off leaves the vertical one.
            Module1.ShowDotNetTextBoxHScrollBar(plain, false);
            Module1.SetDotNetTextBoxBackgroundColor(plain, 7, 8, 9);
            Assert.Equal((BorderStyle.Fixed3D, RichTextBoxScrollBars.Vertical, Color.FromArgb(7, 8, 9)), (p.BorderStyle, p.ScrollBars, p.BackColor));
            using (var bitmap = new Bitmap(100, 20))
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                // The rectangle matches the 100 by 20 bitmap. The HDC is released before the
                // Graphics and the bitmap are disposed.
                RECT rect = new RECT { Right = 100, Bottom = 20 };
                Module1.RenderDotNetTextBoxToDC(plain, g.GetHdc().ToPointer(), &rect);
                g.ReleaseHdc();
            }
            Assert.Equal("aXYb", p.RenderedText);
            // Mono's undo loses text; the flags show that Module1 undid and redid.
            Assert.True(Module1.GetDotNetWindowCanUndo(plain));
            Module1.DotNetWindowUndo(plain);
            Assert.True(Module1.GetDotNetWindowCanRedo(plain));
            Module1.DotNetWindowRedo(plain);
            Assert.False(Module1.GetDotNetWindowCanRedo(plain));
            // A null box reports no undo.
            Assert.False(Module1.GetDotNetWindowCanUndo(null));
            Module1.ReleaseWWGCHandlePointer(rich);
            Module1.ReleaseWWGCHandlePointer(plain);
        }
    }

    [Fact]
    public void ListViewLines()
    {
        using (Native n = new Native())
        {
            void* hwnd;
            void* list = Module1.GetDotNetListView(&hwnd, null, (void*)4, 0, 0, 100, 200, false);
            var l = Target<DotNetListView>(list);
            // Trace: line0..line3, then "first" at 0, then index 1 becomes "changed", then index 4
            // is removed. The result is first, changed, line1, line2, with size 4.
            for (int i = 0; i < 4; i++)
                Module1.InsertItemAtIndex(list, i, n.Str("line" + i));
            Module1.InsertItemAtIndex(list, 0, n.Str("first"));
            Module1.UpdateItemContent(list, 1, n.Str("changed"));
            Module1.DeleteItemAtIndex(list, 4);
            Assert.Equal(4, Module1.GetDotNetListViewSize(list));
            Assert.Equal("changed", Native.Take(Module1.GetItemTextAt(list, 1)));

            // A single highlighted line is both the first and the last highlighted line and counts
            // as a single selection.
            Module1.HighlightItemAtLine(list, 2);
            Assert.Equal((2, 2, true), (Module1.GetFirstHighlightedLineIndex(list), Module1.GetLastHighlightLine(list), Module1.IsSingleTransSelected(list)));
            Module1.MoveToNextLine(list);
            Assert.Equal(3, Module1.GetFirstHighlightedLineIndex(list));
            Module1.MoveToPreLine(list);
            Assert.Equal(2, Module1.GetFirstHighlightedLineIndex(list));
            // The selection ends on index 0; with DefaultItemIndex also 0, IsSingleTransSelected
            // reports false.
            Module1.MoveToTopLine(list);
            l.DefaultItemIndex = 0;
            Assert.False(Module1.IsSingleTransSelected(list));
            l.SetSelected(3, true);
            Assert.Equal((2, true, false), (Module1.GetDotNetListViewSelectedSize(list), Module1.IsMultiSelected(list), Module1.IsSingleTransSelected(list)));
            // The buffer is prefilled with 9 to show what gets written. A capacity of 4 leaves it
            // untouched; a capacity of 3 gets 0 and 3 plus -1 padding.
            int* indices = stackalloc int[] { 9, 9, 9, 9 };
            Module1.GetCurrentSelectedIndices(list, indices, 4);
            Assert.Equal(9, indices[0]);
            Module1.GetCurrentSelectedIndices(list, indices, 3);
            Assert.Equal(new[] { 0, 3, -1 }, new[] { indices[0], indices[1], indices[2] });

            // With these arguments the background becomes Red and the foreground Green.
            Module1.SetDotNetListViewColors(list, 2, 3, 4, 5, 6, 7);
            Assert.Equal((Color.Red, Color.Green), (l.BackColor, l.ForeColor));
            // Read-only resets the background to SystemColors.Control and keeps the foreground.
            Module1.SetDotNetListViewReadonly(list, true);
            Assert.Equal((SystemColors.Control, Color.Green), (l.BackColor, l.ForeColor));
            // Mode 1 gives OwnerDrawVariable, and mode 7 gives Normal.
            Module1.SetDotNetListViewDrawMode(list, 1);
            Assert.Equal(DrawMode.OwnerDrawVariable, l.DrawMode);
            Module1.SetDotNetListViewDrawMode(list, 7);
            Assert.Equal(DrawMode.Normal, l.DrawMode);
            Assert.True(Module1.DotNetListViewPrintToBitmap(list) != null);
            // A null list gives -1, -1 and false. Item text is null for a null list or for index
            // 9, which is out of range.
            Assert.Equal((-1, -1, false), (Module1.GetDotNetListViewSize(null), Module1.GetLastHighlightLine(null), Module1.IsMultiSelected(null)));
            Assert.True(Module1.GetItemTextAt(null, 0) == null && Module1.GetItemTextAt(list, 9) == null);
            Module1.ReleaseWWGCHandlePointer(list);
        }
    }

    [Fact]
    public void ScpiEditBoxTextReadBack()
    {
        using (Native n = new Native())
        {
            void* hwnd;
            void* scpi = Module1.GetDotNetScpiEditBox(&hwnd, (void*)5, 0, 0, 100, 20, n.Str("34401A.xml"));
            var s = Target<DotNetScpiEditBox>(scpi);
            Assert.Equal(((IntPtr)5, "34401A.xml"), (s.ParentHandle, s.ScpiXmlFileName));
            // Setting the text selects all of it: 5 characters for "*IDN?".
            Module1.SetDotNetScipText(scpi, n.Str("*IDN?"));
            Assert.Equal(5, s.SelectionLength);
            Assert.Equal("*IDN?", new string(Module1.GetDotNetScipText(scpi)));
            Module1.SetDotNetScipText(scpi, n.Str("*RST"));
            Assert.Equal("*RST", new string(Module1.GetDotNetScipText(scpi)));
            Assert.True(Module1.GetDotNetScipText(null) == null);
            Module1.ReleaseWWGCHandlePointer(scpi);
        }
    }

    /// <summary>
    /// Raises a standard EventHandler and an Action&lt;int, string&gt;, so the sink has to cope
    /// with both delegate shapes.
    /// </summary>
    public class Ticker
    {
        public event EventHandler Tick;
        public event Action<int, string> Overflow;
        public void Raise(int count)
        {
            Tick?.Invoke(this, EventArgs.Empty);
            Overflow?.Invoke(count, "over");
        }
    }

    [Fact]
    public void EventSinkHearsTheObjectsEventsWhileConnected()
    {
        using (Native n = new Native())
        {
            Ticker ticker = new Ticker();
            // The third name matches no event on Ticker.
            sbyte** names = stackalloc sbyte*[] { n.Str("Tick"), n.Str("Overflow"), n.Str("NoSuchEvent") };
            // Hooks only the first name, "Tick". A raise before dotNetEventConnect records
            // nothing, since Calls[0] below comes from Raise(7).
            void* sink = Module1.dotNetEventNew(n.Str("timer"), (void*)5, (void*)6, n.Handle(ticker), 1, names);
            var e = Target<DotNetEvent>(sink);
            Assert.Equal(("timer", (IntPtr)5, (IntPtr)6), (e.VarName, e.NPortId, e.AssemTypeInfo));
            ticker.Raise(1);
            Assert.True(Module1.dotNetEventConnect(sink) && e.Connected);
            // Adds "Overflow" and "NoSuchEvent"; the unknown name still lets the call return true.
            Assert.True(Module1.dotNetEventAddEventHandlers(n.Str("timer2"), sink, 2, names + 1));
            var heard = new List<string>();
            e.Fired += (sender, call) => heard.Add(call.Name);
            ticker.Raise(7);
            Assert.Equal(new[] { "Tick", "Overflow" }, heard);
            // Both calls carry "timer2", the variable name from the latest AddEventHandlers call,
            // followed by the event's own arguments as an object array.
            Assert.Equal(new object[] { "timer2", new object[] { ticker, EventArgs.Empty } }, e.Calls[0].Args);
            Assert.Equal(new object[] { "timer2", new object[] { 7, "over" } }, e.Calls[1].Args);
            // Unhooks only Tick, so Raise(8) is heard as Overflow alone.
            Assert.True(Module1.dotNetEventDisconnect(n.Str("Tick"), sink));
            ticker.Raise(8);
            Assert.Equal(new[] { "Tick", "Overflow", "Overflow" }, heard);
            // After deletion, raises record nothing and the sink is disposed and disconnected;
            // once e is dropped it is collected, so no strong handle keeps it alive.
            Module1.dotNetEventDelete(sink);
            ticker.Raise(9);
            Assert.Equal(3, e.Calls.Count);
            Assert.True(e.Disposed && !e.Connected);
            WeakReference deleted = new WeakReference(e);
            e = null;
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Assert.False(deleted.IsAlive);
            Assert.Throws<ArgumentNullException>(() => Module1.dotNetEventConnect(null));
            Assert.Throws<ArgumentNullException>(() => Module1.dotNetEventDisconnect(null, null));
            Assert.Throws<ArgumentNullException>(() => Module1.dotNetEventAddEventHandlers(null, null, 0, null));
        }
    }

    [Fact]
    public void ExtensionObjectRunsTheAddin()
    {
        using (Native n = new Native())
        {
            void* host = CreateAddinHost(n);
            var h = Target<ExVeeObjectHost>(host);
            var addin = (Addin)h.Addin;
            // Each Evo call reaches the matching add-in method in order.
            Module1.EvoPreRun(host);
            Module1.EvoExecute(host);
            Module1.EvoPostRun(host);
            Module1.EvoShowHelp(host);
            Assert.Equal("PreRun Execute PostRun ShowHelp", addin.Calls);
            // The default title is the add-in type's short name.
            Assert.Equal("Addin", Native.Take(Module1.EvoGetDefaultTitle(host)));
            Module1.SetSize(host, 40, 30);
            // A zero dimension is ignored, so the bitmap stays 40 by 30.
            Module1.SetSize(host, 0, 10);
            Assert.Equal(new Size(40, 30), Image.FromHbitmap((IntPtr)Module1.EvoPrintToBitmap(host)).Size);
            void* panelHost = Module1.EvoHostControlCreate(n.Str(typeof(PanelAddin).FullName), n.Str(typeof(PanelAddin).Assembly.Location));
            Module1.SetSize(panelHost, 20, 10);
            // The centre pixel is Teal, so the control's own drawing reaches the bitmap.
            Assert.Equal(Color.Teal.ToArgb(), Image.FromHbitmap((IntPtr)Module1.EvoPrintToBitmap(panelHost)).GetPixel(10, 5).ToArgb());
            Module1.ReleaseDotNetObject(panelHost);
            Module1.SetObjectData(host, n.Str("state=1"));
            // Null data leaves the stored "state=1" unchanged.
            Module1.SetObjectData(host, null);
            Assert.Equal("state=1", Native.Take(Module1.GetObjectData(host)));

            int dims = -1;
            Assert.Equal((4, 2), (Module1.GetVeeDataTypeOfTerminal(host, n.Str("I"), 1, &dims), dims));
            Assert.Equal(-1, Module1.GetVeeDataTypeOfTerminal(host, n.Str("Calls"), 1, &dims));
            // Clearing D sets it to null. Reading a null terminal then leaves type at -9 and
            // accepts null output pointers.
            Module1.ClearTerminalValue(host, n.Str("D"), 1);
            Assert.Null(addin.D);
            int type = -9;
            Module1.VdcDataFromDotNet(host, n.Str("D"), &type, null, null, null, null);
            Assert.Equal(-9, type);

            // Terminal events are kept as name and number pairs; removing X/1 leaves Y/2.
            Module1.AddTerminalEvent(host, n.Str("X"), 1);
            Module1.AddTerminalEvent(host, n.Str("Y"), 2);
            Module1.RemoveTerminalEvent(host, n.Str("X"), 1);
            Module1.RefEvoView(host, (void*)9);
            // A null view does not clear the stored view 9.
            Module1.RefEvoView(host, null);
            Assert.Equal(("Y", 2), h.Terminals.Single());
            Assert.Equal((IntPtr)9, h.EvoView);
            // A null host gives null results and -1 for the type query.
            Assert.True(Module1.EvoGetDefaultTitle(null) == null && Module1.GetObjectData(null) == null && Module1.EvoPrintToBitmap(null) == null);
            Assert.Equal(-1, Module1.GetVeeDataTypeOfTerminal(null, null, 0, null));
            Module1.ReleaseDotNetObject(host);
        }
    }

    /// <summary>
    /// Reads one terminal's data, checks its type code and dimensions joined with "x" (empty for a
    /// scalar), copies count values of T, and frees both native buffers with Module1.free.
    /// </summary>
    static T[] Vdc<T>(Native n, void* host, string terminal, int expectedType, string expectedDims) where T : unmanaged
    {
        int type = -1, rank = -1, count;
        void* data;
        int* dimSize;
        Module1.VdcDataFromDotNet(host, n.Str(terminal), &type, &data, &rank, &dimSize, &count);
        // A scalar reports rank 0 with a null dimSize.
        Assert.True(rank > 0 || dimSize == null);
        int[] dims = new int[rank];
        for (int i = 0; i < rank; i++)
            dims[i] = dimSize[i];
        Assert.Equal((expectedType, expectedDims), (type, string.Join("x", dims)));
        T[] values = new T[count];
        for (int i = 0; i < count; i++)
            values[i] = ((T*)data)[i];
        Module1.free(dimSize);
        Module1.free(data);
        return values;
    }

    [Fact]
    public void OutputTerminalsBecomeNativeArrays()
    {
        using (Native n = new Native())
        {
            void* host = CreateAddinHost(n);
            Assert.Equal(new byte[] { 7 }, Vdc<byte>(n, host, "B", 1, ""));
            Assert.Equal(new short[] { -1, 2 }, Vdc<short>(n, host, "S", 2, "2"));
            Assert.Equal(new ushort[] { 65535 }, Vdc<ushort>(n, host, "W", 3, "1"));
            // The 2x3 array comes back flattened in row order as 1 to 6.
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, Vdc<int>(n, host, "I", 4, "2x3"));
            Assert.Equal(new[] { long.MinValue }, Vdc<long>(n, host, "L", 5, "1"));
            Assert.Equal(new[] { 1.5f }, Vdc<float>(n, host, "F", 6, "1"));
            Assert.Equal(new[] { 2.25, -3 }, Vdc<double>(n, host, "D", 7, "2"));
            // Strings come back as an array of pointers to native strings, each read with
            // Native.Take.
            Assert.Equal(new[] { "a", "bc" }, Vdc<IntPtr>(n, host, "Text", 8, "2").Select(s => Native.Take((sbyte*)s)));
            // Booleans come back as ints: true is 1 and false is 0.
            Assert.Equal(new[] { 1, 0 }, Vdc<int>(n, host, "Flags", 9, "2"));
            Module1.ReleaseDotNetObject(host);
        }
    }
}
