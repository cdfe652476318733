/*
 * Drives Module1's dialog exports through raw pointers, the way a native caller would. Each dialog
 * is wrapped in a GCHandle by Native.Handle, and strings go in as ANSI pointers from Native.Str.
 * String getters are read by Read, which pairs the length the getter reports with the text it
 * copied. The tests check that values set through the exports read back unchanged, that a short
 * buffer still reports the full length but gets a terminated prefix, and that a handle to null
 * yields defaults. ShownModally closes forms that a call shows modally, so that the call can
 * return.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Agilent.Vee.Ide.Dialogs;
using Agilent.Vee.ObjectModel;
using Agilent.Vee.ObjectProperties;
using Agilent.Vee.UIControls;
using Xunit;

public unsafe class DialogTests
{
    /// <summary>
    /// Matches every string getter export: it takes a dialog handle, a buffer and its capacity, and
    /// returns the full text length, so Read can take method groups such as
    /// Module1.GetHelpFilePath.
    /// </summary>
    delegate int StringGetter(void* dialog, sbyte* buffer, int length);
    /// <summary>
    /// Matches the reflected Update* exports, which each take one ANSI string;
    /// Delegate.CreateDelegate binds them to this shape so they can be called without knowing their
    /// names.
    /// </summary>
    delegate void TextSetter(sbyte* text);

    /// <summary>
    /// Tuple elements are evaluated left to right, so the getter fills the buffer before new string
    /// reads it up to the first zero byte. With size 4 and "C:\VEE Pro" stored, this gives (10,
    /// "C:\").
    /// </summary>
    static (int, string) Read(StringGetter get, void* dialog, int size)
    {
        // The buffer lives only for this call; new string copies it before Read returns.
        sbyte* buffer = stackalloc sbyte[size];
        return (get(dialog, buffer, size), new string(buffer));
    }

    /// <summary>
    /// show() blocks in a modal message loop, and Application.Idle fires once that loop is waiting.
    /// The handler closes each open form of type T and keeps the last one, which ends the loop. The
    /// result is null if no T form was opened. The handler is removed in finally so it does not
    /// fire in later tests, even if show throws.
    /// </summary>
    static T ShownModally<T>(Action show) where T : Form
    {
        T shown = null;
        // ToList takes a snapshot first, because closing a form removes it from
        // Application.OpenForms while it is being walked.
        EventHandler close = (s, e) => Application.OpenForms.OfType<T>().ToList().ForEach(f => { shown = f; f.Close(); });
        Application.Idle += close;
        try { show(); } finally { Application.Idle -= close; }
        return shown;
    }

    [Fact]
    public void PreferencesWrittenAndReadBack()
    {
        // Disposing Native frees every string and GCHandle made below, so h must not be used after
        // this block.
        using (Native n = new Native())
        {
            var dialog = new DefaultPreferencesDialog();
            void* h = n.Handle(dialog);
            Module1.SetHelpFilePath(h, n.Str(@"C:\vee\help.chm"));
            Module1.SetDotNetHelpResourcesType(h, 2);
            // Mode code 8 is read back below both as ExecutionMode.ComServerOnlyLocal and as the
            // int 8.
            Module1.SetExecMode(h, 8);
            Module1.SetCodeCompletion(h, true);
            Module1.SetPrintCover(h, true);
            Module1.SetNumberFormat(h, 3);
            Module1.SetRealFormat(h, 1);
            Module1.SetFractionDigit(h, 4);
            Module1.SetTriggerMode(h, 2);
            Module1.SetWebServerEnabled(h, true);
            Module1.SetPortNumber(h, 8080);
            // GetServerTimeout reads this back as the int 2, so the fraction is dropped rather
            // than rounded up to 3.
            Module1.SetServerTimeout(h, 2.75);
            Module1.SetPrintingPageMagnification(h, 1.5f);
            Module1.SetLogFile(h, n.Str("vee.log"));
            // The version is stored under index 3, and the next call selects engine 3. That is why
            // the version and location getters below return this entry.
            Module1.AddInstalledMatlabVersion(h, n.Str("R2007a"), 3, n.Str(@"C:\matlab"));
            Module1.SetSelectedMatlabEngine(h, 3);
            // The index 5 given here is what PrintingPageCurrentIndex returns after the element is
            // selected by name.
            Module1.SetPrintingScreenElement(h, n.Str("Detail"), 5, 0);
            Module1.SelectPrintingScreenElement(h, n.Str("Detail"));
            // The last three arguments become the element's colour: (10, 20, 30) is read back as
            // Color.FromArgb(10, 20, 30).
            Module1.AddColorsScreenElement(h, n.Str("Background"), 0, n.Str("Gray"), 1, 2, 10, 20, 30);
            Module1.AddFontsScreenElement(h, n.Str("Title"), 1, n.Str("Arial"), 12, true, false);
            // This changes only the selected font. The element added above keeps size 12, while
            // the selected size becomes 14.
            Module1.SetFontType(h, n.Str("Arial"), 14);
            Module1.ApplyChangedColorElement(h);

            // 15 is the length of "C:\vee\help.chm", and the 64-byte buffer holds all of it.
            Assert.Equal((15, @"C:\vee\help.chm"), Read(Module1.GetHelpFilePath, h, 64));
            Assert.Equal(2, Module1.GetDotNetHelpResourcesType(h));
            Assert.Equal(ExecutionMode.ComServerOnlyLocal, dialog.ExecMode);
            Assert.Equal(8, Module1.GetExecModeAsInt(h));
            Assert.True(Module1.GetCodeCompletion(h) && Module1.GetPrintCover(h) && Module1.GetWebServerEnabled(h));
            Assert.Equal(new[] { 3, 1, 4, 2, 8080, 2 }, new[] { Module1.NumberFormat(h), Module1.GetRealFormat(h),
                Module1.GetFractionDigit(h), Module1.GetTriggerMode(h), Module1.GetPortNumber(h), Module1.GetServerTimeout(h) });
            Assert.Equal(1.5, Module1.GetPrintingPageMagnification(h));
            Assert.Equal((7, "vee.log"), Read(Module1.GetLogFile, h, 64));
            Assert.Equal((6, "R2007a"), Read(Module1.GetMatlabVersion, h, 64));
            Assert.Equal((9, @"C:\matlab"), Read(Module1.GetMatlabEngineLocation, h, 64));
            Assert.Equal(5, Module1.PrintingPageCurrentIndex(h));
            Assert.Equal(Color.FromArgb(10, 20, 30), dialog.ColorElements.Single().Color);
            Assert.Equal(("Title", 1, "Arial", 12, true, false), dialog.FontElements.Single());
            Assert.Equal(("Arial", 14, 1), (dialog.SelectedFontName, dialog.SelectedFontSize, dialog.ColorChangesApplied));
        }
    }

    [Fact]
    public void PreferenceStringsIntoShortBuffersAndAnEmptyHandle()
    {
        using (Native n = new Native())
        {
            void* h = n.Handle(new DefaultPreferencesDialog());
            Module1.SetRootDirectory(h, n.Str(@"C:\VEE Pro"));
            // "C:\VEE Pro" has 10 characters. The 4-byte buffer receives 3 characters and a
            // terminator, but 10 is still returned so the caller can size a second call.
            Assert.Equal((10, @"C:\"), Read(Module1.GetRootDirectory, h, 4));
            // A null buffer of size 0 only asks for the length.
            Assert.Equal(10, Module1.GetRootDirectory(h, null, 0));
            // A string that was never set comes back as length 0 and empty text.
            Assert.Equal((0, ""), Read(Module1.GetLogFile, h, 4));
            IntPtr dialog = (IntPtr)h;
            // Exec mode code 3, unlike 8, has no ExecutionMode and is rejected with
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => Module1.SetExecMode((void*)dialog, 3));

            // A GCHandle to null: setters are ignored, and every getter returns its default
            // instead of throwing.
            void* none = n.Handle(null);
            Module1.SetRootDirectory(none, n.Str("ignored"));
            Assert.Equal((0, ""), Read(Module1.GetRootDirectory, none, 4));
            // Int getters answer -1 without a dialog, except GetDotNetHelpResourcesType, which
            // answers 0.
            Assert.Equal(new[] { -1, -1, -1, 0 }, new[] { Module1.GetExecModeAsInt(none), Module1.NumberFormat(none),
                Module1.PrintingPageCurrentIndex(none), Module1.GetDotNetHelpResourcesType(none) });
            Assert.Equal(-1.0, Module1.GetPrintingPageMagnification(none));
            Assert.False(Module1.GetCodeCompletion(none) || Module1.GetPrintCover(none));
        }
    }

    [Fact]
    public void ReferencesDialogsKeepWhatTheEngineAdds()
    {
        using (Native n = new Native())
        {
            // GetInstance returns one shared dialog that may already hold items from earlier
            // calls. For that reason the list sizes are recorded first and only growth is checked.
            DotNetCOMDialog dialog = DotNetCOMDialog.GetInstance;
            int dotNet = Module1.GetDotNetListViewItemsSize(), com = Module1.GetCOMListViewItemsSize();
            // The pointer argument is stored as an IntPtr and compared back as (IntPtr)11.
            Module1.AddDotNetReferences(n.Str("System.Xml"), (void*)11);
            Module1.AddCOMReferences(n.Str("Excel"), (void*)12);
            Assert.Equal((dotNet + 1, com + 1), (Module1.GetDotNetListViewItemsSize(), Module1.GetCOMListViewItemsSize()));
            Assert.Equal(("System.Xml", (IntPtr)11), dialog.DotNetReferences.Last());
            Assert.Equal(("Excel", (IntPtr)12), dialog.COMReferences.Last());

            Module1.SelectDotNetNewReference(n.Str("System.Data"));
            Module1.SelectCOMNewReference(n.Str("Word"));
            Module1.MoveToDotNetSelectedItemsListView(n.Str("System.Xml"));
            Module1.MoveToCOMSelectedItemsListView(n.Str("Excel"), (void*)12);
            Module1.EnableDotNetTab();
            Module1.EnableCOMTab();
            Assert.Equal(("System.Data", "Word"), (dialog.SelectedDotNetNewReference, dialog.SelectedCOMNewReference));
            Assert.Equal("System.Xml", dialog.DotNetSelectedItems.Last());
            Assert.Equal(("Excel", (IntPtr)12), dialog.COMSelectedItems.Last());
            Assert.True(dialog.DotNetTabEnabled && dialog.COMTabEnabled);

            // Reflection finds the non-public static Update* methods, and exactly 15 are expected.
            // Each one writes its text under its own name minus the "Update" prefix, so every
            // method must use a distinct key.
            var updates = typeof(Module1).GetMethods(BindingFlags.NonPublic | BindingFlags.Static)
                .Where(m => m.Name.StartsWith("UpdateDotNet") || m.Name.StartsWith("UpdateCOM")).ToList();
            Assert.Equal(15, updates.Count);
            foreach (MethodInfo update in updates)
            {
                ((TextSetter)Delegate.CreateDelegate(typeof(TextSetter), update))(n.Str(update.Name + " text"));
                Assert.Equal(update.Name + " text", dialog.Texts[update.Name.Substring("Update".Length)]);
            }

            // The string is passed through verbatim and appended to
            // ActiveXControlDialog.Instance's list.
            Module1.ActiveXControlView_MoveToSelectedItemsList(n.Str("{8856F961-340A-11D0-A96B-00C04FD705A2}"));
            Assert.Equal("{8856F961-340A-11D0-A96B-00C04FD705A2}", ActiveXControlDialog.Instance.SelectedClsids.Last());

            var namespaces = new ImportDotNetNamespacesDialog();
            // Only the call through a handle to the dialog adds an item. The call through a null
            // handle adds nothing, which is why Single holds.
            Module1.NamespaceAddReferenceItem(n.Handle(namespaces), n.Str("System.Text"), n.Str("mscorlib"), true);
            Module1.NamespaceAddReferenceItem(n.Handle(null), n.Str("System.IO"), n.Str("mscorlib"), false);
            Assert.Equal(("System.Text", "mscorlib", true), namespaces.ReferenceItems.Single());
            // ShowNamespaceDialog opens the dialog modally; a non-null result proves a form of
            // that type was shown.
            Assert.NotNull(ShownModally<ImportDotNetNamespacesDialog>(Module1.ShowNamespaceDialog));
        }
    }

    [Fact]
    public void PropertyGridShowsTheProxiesItIsGiven()
    {
        void* hwnd;
        // The window handle is written through &hwnd, and the return value is a GCHandle pointer
        // to the grid. The remaining arguments are the site view (7) and the bounds x=1, y=2,
        // width 300, height 200.
        void* grid = Module1.CreateVeePropertyGrid(&hwnd, (void*)7, 1, 2, 300, 200);
        var pg = (VeePropertyGrid)GCHandle.FromIntPtr((IntPtr)grid).Target;
        Assert.Equal(((IntPtr)7, new Rectangle(1, 2, 300, 200)), (pg.SiteView, pg.Bounds));
        // The handle written out, the handle returned by the getter and the grid's own Handle must
        // all be the same pointer.
        Assert.True(Module1.GetVeePropertyGridWindowHandle(grid) == hwnd && hwnd == pg.Handle.ToPointer());
        Module1.SetVeePropertyGridBounds(grid, 5, 6, 70, 80);
        Assert.Equal(new Rectangle(5, 6, 70, 80), pg.Bounds);

        // Each proxy is a GCHandle pointer to a VeePropertyProxy whose Carrier is the pointer it
        // was given (21 or 22).
        void** proxies = stackalloc void*[] { Module1.CreateProxyClass((void*)21), Module1.CreateProxyClass((void*)22) };
        Module1.SetVeePropertyGridSelectedObject(grid, proxies[1]);
        Assert.Equal((IntPtr)22, ((VeePropertyProxy)pg.SelectedObject).Carrier);
        // With a count of 2, both proxies are selected in array order.
        Module1.SetVeePropertyGridSelectedObjects(grid, proxies, 2);
        Assert.Equal(new[] { (IntPtr)21, (IntPtr)22 }, pg.SelectedObjects.Cast<VeePropertyProxy>().Select(p => p.Carrier));
        Module1.ClearVeePropertyGridSelectedObject(grid);
        Assert.Null(pg.SelectedObject);
        Module1.SetVeePropertyGridDisabled(grid);
        Assert.False(pg.Enabled);
        Module1.SetVeePropertyGridEnabled(grid);
        Assert.True(pg.Enabled);

        IntPtr g = (IntPtr)grid;
        // Null objects, arrays and grid handles are rejected with ArgumentNullException rather
        // than ignored.
        Assert.Throws<ArgumentNullException>(() => Module1.SetVeePropertyGridSelectedObject((void*)g, null));
        Assert.Throws<ArgumentNullException>(() => Module1.SetVeePropertyGridSelectedObjects((void*)g, null, 0));
        Assert.Throws<ArgumentNullException>(() => Module1.SetVeePropertyGridEnabled(null));
        Assert.Throws<ArgumentNullException>(() => Module1.ReleaseGCHandlePointer(null));
        // Each GCHandle from CreateProxyClass and CreateVeePropertyGrid is released exactly once
        // here.
        Module1.ReleaseGCHandlePointer(proxies[0]);
        Module1.ReleaseGCHandlePointer(proxies[1]);
        Module1.ReleaseGCHandlePointer(grid);
    }

    [Fact]
    public void TraceEditorShowsTheTraceOfTheDisplay()
    {
        // The editor keeps the trace and display pointers as IntPtr. IsDisposed being true shows
        // ShowTraceEditor disposes the editor after its modal loop ends.
        var editor = ShownModally<DotNetXyTraceEditor>(() => Module1.ShowTraceEditor((void*)0x31, (void*)0x32));
        Assert.Equal(((IntPtr)0x31, (IntPtr)0x32, true), (editor.Trace, editor.XyDisplay, editor.IsDisposed));
        // A null trace shows no editor, so ShownModally finds nothing and returns null.
        Assert.Null(ShownModally<DotNetXyTraceEditor>(() => Module1.ShowTraceEditor(null, (void*)0x32)));
    }
}
