/*
 * Calls Module1's exports for tool windows, the function and object browser (FOB), and the
 * debugger. Each service is registered through Native.Register, and the test reads what it
 * recorded. Command exports become command names on CommandBarManager. FOB lookups return GCHandle
 * pointers to category nodes, which the tests resolve with GCHandle.FromIntPtr and release through
 * SFOBInternal_ReleaseGCHandlePointer. The last test unregisters the services and checks that each
 * export returns a default instead of throwing.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Agilent.Vee.Ide;
using Agilent.Vee.Ide.FobApi;
using Agilent.Vee.Ide.Services;
using Agilent.Vee.Ide.ToolWindows;
using Agilent.Vee.ObjectModel;
using Agilent.Vee.Services;
using Xunit;
using static Module1;

public unsafe class IdeToolWindowTests : IDisposable
{
    /// <summary>
    /// xUnit creates one instance per test, so each test frees its own strings and handles in
    /// Dispose.
    /// </summary>
    readonly Native n = new Native();

    public void Dispose() => n.Dispose();

    [Fact]
    public void CallStackAndIdeCommands()
    {
        CommandBarManager commands = Native.Register(typeof(SCommandBarManager), new CommandBarManager());
        CallStackWindow stack = Native.Register(typeof(SCallStackWindow), new CallStackWindow());
        Native.Register(typeof(SApplication), new IdeApplication());
        // The item is stored as a tuple of name, pointer as IntPtr, and flag.
        SCallStackWindow_RequestAddOneItem(n.Str("Main/UserFunction1"), (void*)0x40, true);
        Assert.Equal(("Main/UserFunction1", (IntPtr)0x40, true), stack.Items.Single());
        SCallStackWindow_ShowCallStackWindow();
        WatchWindowShowVariables();
        WatchWindowShowTerminals();
        CreateFindResults();
        // true runs Internal.UserFunctionBrowser and false runs Internal.EventBrowser, as the
        // order of the expected commands shows.
        SFOBInternal_ShowCustomFob(true);
        SFOBInternal_ShowCustomFob(false);
        SWindowManager_ActivateToolWindow_PropertiesWindow();
        Assert.Equal(new[] { "View.CallStack", "View.WatchWindow.Variable", "View.WatchWindow.Terminal", "Edit.FindResults",
            "Internal.UserFunctionBrowser", "Internal.EventBrowser", "View.PropertiesWindow" }, commands.Commands);
    }

    [Fact]
    public void ModalBehaviourAndInstrumentManagerMessageBoxes()
    {
        ModalBehavior modal = Native.Register(typeof(SModalBehavior), new ModalBehavior());
        InstrumentManager im = Native.Register(typeof(SInstrumentManagerInternal), new InstrumentManager());
        im.ShowMessageBox += (s, call) => call.Answer = 4;
        IModalBehaviorInternal_RaiseModalBehavoirChangedEvent(true);
        Assert.True(modal.IsModal);
        // YesNoCancel with the second button as default answers No.
        Assert.Equal(7, IModalBehaviorInternal_ShowMessageBox(n.Str("Save?"), n.Str("VEE"), 3, 0x20, 0x100));
        // The call reaches the modal service with all five arguments recorded unchanged.
        Assert.Equal(new object[] { "Save?", "VEE", 3, 0x20, 0x100 }, modal.Calls.Last().Args);
        // The InstrumentManager handler's answer, 4, becomes the export's return value.
        Assert.Equal(4, SInstrumentManagerInternal_RaiseShowMessageBoxEvent(n.Str("Retry?"), n.Str("IO"), 5, 0x30, 0));
        Assert.Equal("Retry?", im.Calls.Single().Args[0]);
    }

    [Fact]
    public void ProfilerProgramExplorerAndLxiBrowser()
    {
        Profiler profiler = Native.Register(typeof(SProfilerInternal), new Profiler());
        ProgramExplorer explorer = Native.Register(typeof(SProgramExplorerInternal), new ProgramExplorer());
        LxiWebBrowser lxi = Native.Register(typeof(SLxiWebBrowserWindow), new LxiWebBrowser());
        // A heap pointer as the tag: the engine's int carries its low 32 bits back.
        SProfilerInternal_SetProfilerData(n.Str("12 ms"), 1, 2, 3, (void*)0xAAAAF6A0ADD0);
        SProfilerInternal_SetProfilerData(n.Str("UF2"), 2, 0, 0, (void*)6);
        // Entries are keyed by (row, column): (1, 2) holds the text, the third int (3) and the
        // pointer tag.
        Assert.Equal(("12 ms", 3, (IntPtr)0xAAAAF6A0ADD0), profiler.Data[(1, 2)]);
        // The unchecked cast keeps the constant's low 32 bits, which match the stored tag, so only
        // the (2, 0) entry remains.
        SProfilerInternal_RemoveProfilerData(unchecked((int)0xAAAAF6A0ADD0));
        Assert.Equal(new[] { (2, 0) }, profiler.Data.Keys.Select(k => (k.Row, k.Column)));
        SProfilerInternal_UpdateProfilerState();
        SProfilerInternal_HighlightLastSelectedItem();
        SProfilerInternal_ProfilerClosed();
        // Recorded names can differ from export names: HighlightLastSelectedItem is recorded as
        // HighlightProfilerLastSelectedItem.
        Assert.Equal(new[] { "UpdateProfilerState", "HighlightProfilerLastSelectedItem", "ProfilerClosed" }, profiler.Calls.Select(c => c.Name));
        SProgramExplorerInternal_ShowDragDropContextMenu();
        Assert.Equal(1, explorer.CountOf("ShowDragDropContextMenu"));
        SLxiWebBrowserWindow_InsertAddress(n.Str("http://192.168.0.7/"));
        Assert.Equal(new[] { "http://192.168.0.7/" }, lxi.Addresses);
    }

    [Fact]
    public void FobCategoryTreeByNameAndKey()
    {
        FunctionObjectBrowser fob = Native.Register(typeof(SFOBInternal), new FunctionObjectBrowser());
        // The root's key is the string "1", so the lookup by the int 1 below finds the same root.
        SFOBInternal_AddRootToCategory(n.Str("Functions"), n.Str("1"), n.Str("fn.bmp"), true);
        void* root = SFOBInternal_GetRootInCategoryByName(n.Str("Functions"));
        void* sameRoot = SFOBInternal_GetRootInCategoryByKey(1);
        // The two lookups return separate GCHandle pointers to one node. Each is released on its
        // own at the end.
        Assert.Same(fob.Roots[0], GCHandle.FromIntPtr((IntPtr)sameRoot).Target);
        SFOBInternal_AddChildToNode(root, n.Str("Math"), n.Str("12"), n.Str("m.bmp"), false);
        // The child added with key "12" is found both by the number 12 and by the string "12".
        void* math = SFOBInternal_GetChildInCategoryByNumberKey(root, 12);
        void* sameMath = SFOBInternal_GetChildInCategoryByStringKey(sameRoot, n.Str("12"));
        CategoryNode child = (CategoryNode)GCHandle.FromIntPtr((IntPtr)math).Target;
        Assert.True(child.Name == "Math" && child.ImageKey == "m.bmp" && !child.ShouldHaveGrandson);
        Assert.Same(child, GCHandle.FromIntPtr((IntPtr)sameMath).Target);

        // Begin records ModifyCategoryTreeTypes.Delete for code 1. The two End calls record the
        // root and then null, and a null node is accepted there.
        SFOBInternal_BeginModifyCategoryTree(1);
        SFOBInternal_DeleteChildNode(root, n.Str("12"));
        SFOBInternal_EndModfiyCategoryTree(root);
        SFOBInternal_EndModfiyCategoryTree(null);
        Assert.Empty(fob.Roots[0].Children);
        Assert.Equal(new object[] { ModifyCategoryTreeTypes.Delete, fob.Roots[0], null }, fob.Calls.Select(c => c.Args[0]));
        // All four handles from the lookups are released exactly once.
        foreach (IntPtr p in new[] { (IntPtr)root, (IntPtr)sameRoot, (IntPtr)math, (IntPtr)sameMath })
            SFOBInternal_ReleaseGCHandlePointer(p.ToPointer());
    }

    [Fact]
    public void FobFunctionListDescriptionsButtonsTitleAndMessages()
    {
        FunctionObjectBrowser fob = Native.Register(typeof(SFOBInternal), new FunctionObjectBrowser());
        fob.Activated = true;
        fob.ContextMenuIsClicked += (s, call) => call.Answer = true;
        SFOBInternal_BeginAddAllToFunctionList();
        SFOBInternal_AddToFunctionListWithStringKey(n.Str("sin"), n.Str("3"), n.Str("f.bmp"), n.Str("new.bmp"));
        // An int key is stored as its decimal string, so 3 becomes "3", the same as the string key
        // above.
        SFOBInternal_AddToFunctionListWithIntKey(n.Str("cos"), 3, n.Str("f.bmp"), n.Str(""));
        SFOBInternal_EndAddAllToFunctionList();
        Assert.Equal(new[] { ("3", "sin", "f.bmp", "new.bmp"), ("3", "cos", "f.bmp", "") }, fob.FunctionList);
        SFOBInternal_BeginModifyFunctionList();
        SFOBInternal_EndAddToFunctionList(3);
        SFOBInternal_EndRemoveInFunctionList(4);
        SFOBInternal_EndRenameInFunctionList(5);
        // Three calls are recorded before the End calls, and each End call records its int as a
        // string.
        Assert.Equal(new object[] { "3", "4", "5" }, fob.Calls.Skip(3).Select(c => c.Args[0]));

        SFOBInternal_EndUpdateDescription(n.Str("sin"), n.Str("Sine of x"));
        // The button mask is stored as given: 0x5 reads back as 5.
        SFOBInternal_SetStatusOfButtons(0x5);
        SFOBInternal_SetTitle(n.Str("User Functions"));
        Assert.True(fob.Descriptions["sin"] == "Sine of x" && fob.ButtonsStatus == 5 && fob.Title == "User Functions");
        // IsActive reflects the Activated flag set above.
        Assert.True(SFOBInternal_IsActive() && !SFOBInternal_IsFirstTime());

        SFOBInternal_RaiseContextMenuEvent();
        // The ContextMenuIsClicked handler answers true, and the export returns that answer.
        Assert.True(SFOBInternal_RaiseContextMenuIsClicked());
        Assert.True(SFOBInternal_ShowEventHandlerMessageEvent());
        SFOBInternal_ShowAlreadyExistsMessageEvent(n.Str("sin"));
        Assert.Equal(1, fob.CountOf("RaiseContextMenuEvent"));
        Assert.Equal("sin", fob.Calls.Last().Args[0]);
    }

    [Fact]
    public void FobRefreshesOnlyWhenActiveAndChecksItsNodes()
    {
        FunctionObjectBrowser fob = Native.Register(typeof(SFOBInternal), new FunctionObjectBrowser());
        WindowManager windows = Native.Register(typeof(SWindowManager), new WindowManager());
        // No refresh is recorded while the FOB window is missing or inactive. Only the third call,
        // made once the window is active, counts.
        SFOBInternal_RefreshFob();
        ToolWindow window = windows.ToolWindows.Add(ToolWindowId.FunctionAndObjectBrowserWindow);
        SFOBInternal_RefreshFob();
        window.Active = true;
        SFOBInternal_RefreshFob();
        Assert.Equal(1, fob.CountOf("RefreshFob"));

        // With the service registered, an unknown name still yields a non-null handle, since
        // releasing null throws below. A child lookup through that handle gives null.
        void* missing = SFOBInternal_GetRootInCategoryByName(n.Str("none"));
        Assert.True(SFOBInternal_GetChildInCategoryByStringKey(missing, n.Str("1")) == null);
        SFOBInternal_ReleaseGCHandlePointer(missing);
        // A null node pointer is rejected with ArgumentNullException rather than ignored.
        Assert.Throws<ArgumentNullException>(() => SFOBInternal_AddChildToNode(null, n.Str("a"), n.Str("1"), n.Str(""), false));
        Assert.Throws<ArgumentNullException>(() => SFOBInternal_DeleteChildNode(null, n.Str("1")));
        Assert.Throws<ArgumentNullException>(() => SFOBInternal_ReleaseGCHandlePointer(null));
    }

    [Fact]
    public void FindResults()
    {
        FindResults find = Native.Register(typeof(SFindResultsInternal), new FindResults());
        SFindResultsInternal_SetName(n.Str("Counter"));
        SFindResultsInternal_SetScope(n.Str("Main"));
        SFindResultsInternal_SetIsAdvance(true);
        // The text is stored under the key (0, 1).
        SFindResultsInternal_SetFindData(n.Str("Counter1"), 0, 1);
        SFindResultsInternal_SetSummary(n.Str("1 found"));
        SFindResultsInternal_DisplayFindData();
        SFindResultsInternal_FindButtonState(true);
        Assert.True(find.Name == "Counter" && find.Scope == "Main" && find.IsAdvance && find.Summary == "1 found");
        Assert.True(find.Data[(0, 1)] == "Counter1" && find.Displayed && find.FindButtonEnabled);
        SFindResultsInternal_ClearFindData();
        Assert.Empty(find.Data);
    }

    [Fact]
    public void WindowManagerHandleToolWindowsViewAndTitle()
    {
        WindowManager windows = Native.Register(typeof(SWindowManager), new WindowManager());
        using (Form main = new Form())
        {
            windows.MainWindow = main;
            // The export returns the main form's window handle as a raw pointer.
            Assert.True(SWindowManager_ApplicationWindowHandle() == main.Handle.ToPointer());
            Assert.False(SWindowManager_ToolWindowExists_FindResults());
            // The Find Results window counts as existing only once it is in ToolWindows.
            ToolWindow find = windows.ToolWindows.Add(ToolWindowId.FindResultsWindow);
            Assert.True(SWindowManager_ToolWindowExists_FindResults());
            SWindowManager_ActivateToolWindow_FindResults();
            Assert.True(find.Active);
            SWindowManager_RaiseClientViewChangedEvent();
            SWindowManager_UpdateWindowsTitleFromPP(n.Str("VEE - demo.vee"));
            Assert.True(windows.CountOf("RaiseClientViewChangedEvent") == 1 && windows.WindowTitle == "VEE - demo.vee");
        }
    }

    [Fact]
    public void DebuggerBreakpointsRunCountsSymbolsAndMessages()
    {
        VeeDebugger debugger = Native.Register(typeof(SDebugger), new VeeDebugger());
        // Activating 3 and 5 and then deactivating 3 leaves only 5 active.
        SDebugger_ActivateBreakpoint(3);
        SDebugger_ActivateBreakpoint(5);
        SDebugger_DeactivateBreakpoint(3);
        Assert.Equal(1, SDebugger_BreakpointsCount());
        Assert.Equal(new[] { 5 }, debugger.ActiveBreakpoints);
        // ResetRunCount sets breakpoint 5's count to 0, and UpdateRunCount sets 7's count to 4.
        SDebugger_ResetRunCount(5, 0);
        SDebugger_UpdateRunCount(7, 4);
        SDebugger_UpdateSymbolTable(5);
        SDebugger_PrintMessage(7);
        Assert.True(debugger.RunCounts[5] == 0 && debugger.RunCounts[7] == 4);
        Assert.True(debugger.SymbolTableUpdates.Single() == 5 && debugger.PrintedMessages.Single() == 7);
    }

    [Fact]
    public void NoServiceAnswers()
    {
        // Registering null unregisters each service, so every export below runs without one.
        foreach (Type id in new[] { typeof(SCommandBarManager), typeof(SCallStackWindow), typeof(SModalBehavior), typeof(SInstrumentManagerInternal),
            typeof(SFOBInternal), typeof(SWindowManager), typeof(SDebugger) })
            ServiceManager.Instance.AddService(id, null);
        CreateFindResults();
        SCallStackWindow_RequestAddOneItem(n.Str("Main"), null, false);
        // Without a service, the modal message box answers -1 and the instrument manager answers
        // 0.
        Assert.Equal(-1, IModalBehaviorInternal_ShowMessageBox(n.Str("m"), n.Str("t"), 0, 0, 0));
        Assert.Equal(0, SInstrumentManagerInternal_RaiseShowMessageBoxEvent(n.Str("m"), n.Str("t"), 0, 0, 0));
        Assert.True(SFOBInternal_GetRootInCategoryByName(n.Str("Functions")) == null);
        // Even a valid node handle yields null when no FOB service is registered.
        Assert.True(SFOBInternal_GetChildInCategoryByNumberKey(n.Handle(new CategoryNode("a", "1", "", false)), 1) == null);
        Assert.False(SFOBInternal_IsActive() || SFOBInternal_RaiseContextMenuIsClicked() || SFOBInternal_ShowEventHandlerMessageEvent());
        SFOBInternal_RefreshFob();
        Assert.True(SWindowManager_ApplicationWindowHandle() == null);
        Assert.False(SWindowManager_ToolWindowExists_FindResults());
        Assert.Equal(0, SDebugger_BreakpointsCount());
    }
}
