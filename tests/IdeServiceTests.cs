/*
 * Calls Module1's flat exports for IDE services, such as the status bar, output window, settings,
 * colour coding and recently used lists. Each test registers an object with Native.Register under
 * a service id type and then calls the exports through the static import. It checks the state the
 * object recorded, including its Calls list. Strings go in as ANSI pointers, and getters copy into
 * caller buffers while returning the full length. The last test unregisters services and checks
 * that the exports then return 0, -1, false or null instead of throwing.
 */
using System;
using System.Linq;
using System.Threading;
using Agilent.Vee.Ide.Services;
using Agilent.Vee.ObjectModel;
using Agilent.Vee.Services;
using Xunit;
using static Module1;
using Pref = Agilent.Vee.Ide.Dialogs.DefaultPreferenceUserControl;

public unsafe class IdeServiceTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test and calls Dispose afterwards, so each test's
    /// native strings are freed when it ends.
    /// </summary>
    readonly Native n = new Native();
    public void Dispose() => n.Dispose();

    [Fact]
    public void StatusBarPanelsAndMessages()
    {
        // Register returns the object it registers, so the test can inspect what the exports did
        // to it.
        StatusBar bar = Native.Register(typeof(SStatusBar), new StatusBar());
        // Booleans cross the export as ints: 1 is on and 0 is off.
        SStatusBar_set_LocationPanelVisible(1);
        SStatusBar_set_ProgressBarVisible(1);
        SStatusBar_set_SizePanelVisible(0);
        Assert.Equal(new[] { 1, 1, 0 }, new[] { SStatusBar_get_LocationPanelVisible(), SStatusBar_get_ProgressBarVisible(), SStatusBar_get_SizePanelVisible() });
        // The flag is read back as 0 and then turned on again before the writes below.
        SStatusBar_set_StatusMessageUpdatesEnabled(0);
        Assert.Equal(0, SStatusBar_get_StatusMessageUpdatesEnabled());
        SStatusBar_set_StatusMessageUpdatesEnabled(1);
        SStatusBar_UpdateProgress(40);
        // The location panel fills Left and Top (3, 4), and the size panel fills Width and Height
        // (30, 40).
        SStatusBar_UpdateLocationPanel(3, 4);
        SStatusBar_UpdateSizePanel(30, 40);
        Assert.Equal((40, 3, 4, 30, 40), (bar.Progress, bar.Left, bar.Top, bar.Width, bar.Height));

        // Importance code 2 maps to StatusBarMessageImportance.High, and 500 is the display time
        // in milliseconds.
        SStatusBar_WriteStatus3(n.Str("Running"), 2, 500);
        Assert.Equal((StatusBarMessageImportance.High, 500), (bar.CurrentImportance, bar.CurrentMillisecondsToDisplay));
        sbyte* buffer = stackalloc sbyte[32];
        // 7 is the length of "Running", which fits in 32 bytes with its terminator.
        Assert.Equal(7, SStatusBar_get_CurrentStatusMessage(buffer, 32));
        Assert.Equal("Running", new string(buffer));

        ManualResetEventSlim written = new ManualResetEventSlim();
        bar.StatusWritten += (s, e) => written.Set();
        // The message is not written yet when this call returns, so "Running" is still current.
        // StatusWritten signals the later write, and the wait allows up to 5 seconds. Importance
        // code 0 maps to Low.
        SStatusBar_WriteStatusAfterDelay(n.Str("Later"), 0, 200);
        Assert.Equal("Running", bar.CurrentStatusMessage);
        Assert.True(written.Wait(5000));
        Assert.Equal(("Later", StatusBarMessageImportance.Low), (bar.CurrentStatusMessage, bar.CurrentImportance));
    }

    [Fact]
    public void StatusMessageIntoShortBufferAndNullMessage()
    {
        StatusBar bar = Native.Register(typeof(SStatusBar), new StatusBar());
        SStatusBar_WriteStatus2(n.Str("Ready now"), 1);
        sbyte* buffer = stackalloc sbyte[4];
        // "Ready now" has 9 characters. A 4-byte buffer gets "Rea" and a terminator, and the full
        // length is still returned, including for a null buffer.
        Assert.Equal(9, SStatusBar_get_CurrentStatusMessage(buffer, 4));
        Assert.Equal("Rea", new string(buffer));
        Assert.Equal(9, SStatusBar_get_CurrentStatusMessage(null, 0));
        // Null messages are ignored both by the immediate write and by the delayed one, so the
        // earlier message stays current.
        SStatusBar_WriteStatus(null);
        SStatusBar_WriteStatusAfterDelay(null, 0, 0);
        Assert.Equal("Ready now", bar.CurrentStatusMessage);
    }

    [Fact]
    public void OutputWindowWritesToANamedPaneAndClears()
    {
        OutputWindow output = Native.Register(typeof(SOutputWindow), new OutputWindow());
        OutputWindowPane build = output.CreatePane("Build"), debug = output.CreatePane("Debug");
        SOutputWindow_Write(n.Str("Build"), n.Str("a"));
        SOutputWindow_WriteLine(n.Str("Build"), n.Str("b"));
        SOutputWindow_WriteLine(n.Str("Debug"), n.Str("d"));
        // Write appends the text as given, while WriteLine adds "\n", so "a" then "b" gives
        // "ab\n".
        Assert.Equal(("ab\n", "d\n"), (build.Text, debug.Text));
        // The pane written last becomes the active one.
        Assert.Same(debug, output.ActivePane);
        // A write to an unknown pane name is dropped without throwing and changes neither existing
        // pane.
        SOutputWindow_Write(n.Str("Nowhere"), n.Str("x"));

        // A name with false clears only that pane; null with true clears every pane.
        SOutputWindow_ClearPanesFromNameOrAllPanes(n.Str("Build"), false);
        Assert.Equal(("", "d\n"), (build.Text, debug.Text));
        SOutputWindow_ClearPanesFromNameOrAllPanes(null, true);
        Assert.Equal("", debug.Text);
    }

    [Fact]
    public void SelectionAndPropertiesWindowEvents()
    {
        TrackSelection track = Native.Register(typeof(STrackSelection), new TrackSelection());
        PropertiesWindow properties = Native.Register(typeof(SPropertiesWindowInternal), new PropertiesWindow());
        STrackSelection_RaiseSelectionChangedEvent();
        SPropertiesWindowInternal_RaiseUpdatePropertyDescriptorsEvent();
        // The pointer reaches the service as an IntPtr argument of the recorded call.
        SPropertiesWindowInternal_RaiseUpdateCarrierRClickContextPropertyEvent((void*)0x1234);
        SPropertiesWindowInternal_SetFocusToDefaultProperty();
        Assert.Equal(1, track.CountOf("RaiseSelectionChangedEvent"));
        // The recorded names follow the service's methods, not the export names; for example,
        // SetFocusToDefaultProperty records RaiseSetFocusToDefaultPropertyEvent.
        Assert.Equal(new[] { "RaiseUpdatePropertyDescriptorsEvent", "RaiseUpdateCarrierRClickContextProperty", "RaiseSetFocusToDefaultPropertyEvent" }, properties.Calls.Select(c => c.Name));
        Assert.Equal((IntPtr)0x1234, properties.Calls[1].Args[0]);
    }

    [Fact]
    public void ApplicationAndSolutionEvents()
    {
        Project project = new Project();
        // The startup project is what receives execution-mode changes from
        // SSolution_RaiseExecutionModeChangedEvent.
        IdeApplication app = Native.Register(typeof(SApplication), new IdeApplication { Solution = new Solution { StartupProject = project } });
        // The handler's answer is returned as a new native string. Native.Take copies it and frees
        // it with Module1.free.
        app.SolutionPrintRequested += (s, call) => call.Answer = "page 1";
        SApplication_RaiseSolutionOpeningEvent();
        SApplication_RaiseSolutionOpenedEvent();
        SSolution_RaiseSolutionNameChangedEvent();
        SApplication_RaiseSolutionClosingEvent();
        SApplication_RaiseSolutionClosedEvent();
        Assert.Equal(new[] { "Opening", "Opened", "NameChanged", "Closing", "Closed" }, app.Calls.Select(c => c.Name.Replace("RaiseSolution", "").Replace("Event", "")));
        Assert.Equal("page 1", Native.Take(SApplication_RaiseSolutionPrintRequestedEvent()));
        // View mode code 1 maps to ViewMode.Panel; code 2 is rejected in the next test.
        SApplication_ViewModeChanged(1);
        Assert.Equal(ViewMode.Panel, app.ViewMode);
        // Mode code 16 maps to ComServerOnlyStayAlive, just as 8 maps to ComServerOnlyLocal.
        SSolution_RaiseExecutionModeChangedEvent(16);
        Assert.Equal(ExecutionMode.ComServerOnlyStayAlive, project.ExecutionMode);
    }

    [Fact]
    public void UnknownModeCodesNoPrintTextAndNoStartupProject()
    {
        IdeApplication app = Native.Register(typeof(SApplication), new IdeApplication { Solution = new Solution() });
        // With no handler setting an answer, the export returns a null pointer rather than an
        // empty string.
        Assert.True(SApplication_RaiseSolutionPrintRequestedEvent() == null);
        Assert.Throws<ArgumentException>(() => SApplication_ViewModeChanged(2));
        // Code 3 is ignored while there is no startup project, but it throws ArgumentException
        // once one is set. In both cases the project records no call.
        SSolution_RaiseExecutionModeChangedEvent(3);
        Project project = new Project();
        ((Solution)app.Solution).StartupProject = project;
        Assert.Throws<ArgumentException>(() => SSolution_RaiseExecutionModeChangedEvent(3));
        Assert.Empty(project.Calls);
    }

    [Fact]
    public void WebServerEvents()
    {
        HttpServer server = Native.Register(typeof(SHttpServer), new HttpServer());
        SHttpServer_RaiseStartedEvent();
        Assert.True(server.IsRunning);
        // The four strings become Time, ClientName, ClientIp and Url of one
        // HttpProcessingWebRequestEventArgs.
        SHttpServer_RaiseProcessingWebRequestEvent(n.Str("12:00"), n.Str("lab"), n.Str("10.0.0.2"), n.Str("/panel"));
        SHttpServer_RaiseProcessingViewRequestEvent(n.Str("Main"));
        SHttpServer_RaiseProcessedViewRequestEvent();
        SHttpServer_RaiseErrorOccurredEvent();
        SHttpServer_RaiseStoppedEvent();
        Assert.False(server.IsRunning);
        // Calls[0] is the Started event, so the web request is the second recorded call.
        var web = (HttpProcessingWebRequestEventArgs)server.Calls[1].Args[0];
        Assert.Equal(("12:00", "lab", "10.0.0.2", "/panel"), (web.Time, web.ClientName, web.ClientIp, web.Url));
        Assert.Equal("Main", ((HttpProcessingViewRequestEventArgs)server.Calls[2].Args[0]).Name);
        Assert.Equal("RaiseProcessedViewRequestEvent", server.Calls[3].Name);
        Assert.Equal("RaiseErrorOccurredEvent", server.Calls[4].Name);
    }

    [Fact]
    public void UserSettingsWrittenAndReadBackPerSection()
    {
        UserSettings settings = Native.Register(typeof(SUserSettings), new UserSettings { VeeUserFolderPath = @"C:\Users\u\VEE", CurrentVersionHomeDir = @"C:\VEE", IsFirstTimeLaunching = true });
        const UserSettingSection P = UserSettingSection.Preferences;
        // Typed values are written straight to the Preferences section; the preference exports
        // below read them back as ints or strings.
        settings.Write(P, "Exec", ExecutionMode.ComServerOnlyLocal);
        settings.Write(P, "Trigger", (Pref.TriggerMode)1);
        settings.Write(P, "Number", (Pref.NumberFormat)2);
        settings.Write(P, "Real", (Pref.RealFormat)3);
        settings.Write(P, "Help", (Pref.HelpResourcesType)4);
        settings.Write(P, "Digits", 6);
        settings.Write(P, "HelpFile", "vee.chm");
        // Any nonzero int is stored as true, so 5 reads back as 1.
        SUserSettings_WriteBool(n.Str("Grid"), 5);
        SUserSettings_WriteInt(n.Str("Zoom"), 150);
        SUserSettings_WriteString(n.Str("Last"), n.Str("prog.vee"));
        SUserSettings_WritePreferenceSettingBool(n.Str("Beep"), true);
        // General and preference settings live in separate sections. "Beep" exists only as a
        // preference and "Grid" only as a general setting, so each exists check fails for the
        // other section.
        Assert.Equal(new[] { 1, 1, 150, 0 }, new[] { SUserSettings_SettingExists(n.Str("Grid")), SUserSettings_ReadBool(n.Str("Grid")), SUserSettings_ReadInt(n.Str("Zoom")), SUserSettings_SettingExists(n.Str("Beep")) });
        Assert.True(SUserSettings_ReadPreferenceSettingBool(n.Str("Beep"), false));
        Assert.True(SUserSettings_PreferenceSettingExists(n.Str("Beep")));
        Assert.False(SUserSettings_PreferenceSettingExists(n.Str("Grid")));
        Assert.Equal(6, SUserSettings_ReadPreferenceSettingInt(n.Str("Digits")));

        sbyte* buffer = stackalloc sbyte[64];
        // 8 is the length of "prog.vee"; 7, 14 and 6 below are the lengths of the other strings
        // read into the same buffer.
        Assert.Equal(8, SUserSettings_ReadString(n.Str("Last"), buffer, 64));
        Assert.Equal("prog.vee", new string(buffer));
        Assert.Equal(7, SUserSettings_ReadPreferenceSettingString(n.Str("HelpFile"), buffer, 64));
        Assert.Equal("vee.chm", new string(buffer));
        Assert.Equal(14, SUserSettings_VeeUserFolderPath(buffer, 64));
        Assert.Equal(@"C:\Users\u\VEE", new string(buffer));
        Assert.Equal(6, SUserSettings_GetCurrentHomeDir(buffer, 64));
        Assert.Equal(@"C:\VEE", new string(buffer));
        Assert.True(SUserSettings_IsFirstTimeLaunching());

        int exec, trigger, number, real, help;
        // The non-short-circuit & makes all five reads run and fill their outputs, even if one of
        // them fails.
        Assert.True(SUserSettings_ReadPreferenceSettingExecMode(n.Str("Exec"), &exec) & SUserSettings_ReadPreferenceSettingTriggerMode(n.Str("Trigger"), &trigger)
            & SUserSettings_ReadPreferenceSettingNumberFormat(n.Str("Number"), &number) & SUserSettings_ReadPreferenceSettingRealFormat(n.Str("Real"), &real)
            & SUserSettings_ReadPreferenceSettingHelpResourcesType(n.Str("Help"), &help));
        // ComServerOnlyLocal reads back as 8, and each cast value reads back as its underlying
        // number.
        Assert.Equal(new[] { 8, 1, 2, 3, 4 }, new[] { exec, trigger, number, real, help });
    }

    [Fact]
    public void MissingUserSettingsAndShortBuffers()
    {
        // Only the general setting "Last" exists; every other name here is missing.
        Native.Register(typeof(SUserSettings), new UserSettings()).Write(UserSettingSection.General, "Last", "prog.vee");
        sbyte* missing = n.Str("Missing");
        // A missing bool reads as 0, while a missing preference bool returns the default that was
        // passed in.
        Assert.Equal(0, SUserSettings_ReadBool(missing));
        Assert.True(SUserSettings_ReadPreferenceSettingBool(missing, true));
        // The -7 sentinel, still unchanged afterwards, shows that failed reads leave their output
        // untouched. The | operator makes every read run.
        int value = -7;
        Assert.False(SUserSettings_ReadPreferenceSettingExecMode(missing, &value) | SUserSettings_ReadPreferenceSettingTriggerMode(missing, &value)
            | SUserSettings_ReadPreferenceSettingNumberFormat(missing, &value) | SUserSettings_ReadPreferenceSettingRealFormat(missing, &value)
            | SUserSettings_ReadPreferenceSettingHelpResourcesType(missing, &value));
        Assert.Equal(-7, value);

        sbyte* buffer = stackalloc sbyte[4];
        // The short buffer gets "pro" and a terminator, while the full length 8 is still returned.
        Assert.Equal(8, SUserSettings_ReadString(n.Str("Last"), buffer, 4));
        Assert.Equal("pro", new string(buffer));
        Assert.Equal(8, SUserSettings_ReadString(n.Str("Last"), null, 0));
        // A user folder path that was never set reports length 0.
        Assert.Equal(0, SUserSettings_VeeUserFolderPath(null, 0));
    }

    [Fact]
    public void ColourCodingTreeAndChangedDevices()
    {
        ColorCodingSettings colors = Native.Register(typeof(SColorCodingSettings), new ColorCodingSettings());
        SColorCodingSettings_SetInitialized(true);
        Assert.True(SColorCodingSettings_IsCCTreeViewInitialized());
        // The arguments are name, parent name, colour name, colour index, and the red, green and
        // blue values.
        SColorCodingSettings_AddNode(n.Str("Devices"), n.Str("Root"), n.Str("Blue"), 3, 0, 0, 255);
        ColorEntry node = colors.Nodes.Single();
        Assert.Equal(("Devices", "Root", "Blue", 3, 255), (node.Name, node.ParentName, node.ColorName, node.ColorIndex, node.B));
        SColorCodingSettings_SetSelectedColor(n.Str("Devices"), 4, 1, 2, 3);
        Assert.Equal(("Devices", 4, 1), (colors.SelectedColor.Name, colors.SelectedColor.ColorIndex, colors.SelectedColor.R));

        // Change stays false until a device colour has been set.
        Assert.False(SColorCodingSettings_Change());
        SColorCodingSettings_SetDeviceColor(n.Str("Formula"), n.Str("Red"), 5, 255, 0, 0);
        SColorCodingSettings_SetDeviceColor(n.Str("Counter"), n.Str("Green"), 6, 0, 255, 0);
        Assert.True(SColorCodingSettings_Change());
        Assert.Equal(2, SColorCodingSettings_GetChangedCount());
        // Indexes are zero-based: index 1 is the second device set, "Counter" with colour index 6.
        // Index 2 is past the end and gives a null name.
        Assert.Equal(6, GetChangedDeviceColorIndexAt(1));
        Assert.Equal("Counter", Native.Take(GetChangedDeviceNameAt(1)));
        Assert.True(GetChangedDeviceNameAt(2) == null);

        SColorCodingSettings_WriteColorCoding(n.Str("Formula"), n.Str("Red"));
        SColorCodingSettings_Export();
        SColorCodingSettings_Import();
        // Export and Import are each counted once, and Reset empties the changed-device list back
        // to 0.
        SColorCodingSettings_Reset();
        Assert.Equal(("Red", 1, 1, 0), (colors.ColorCoding["Formula"], colors.ExportCount, colors.ImportCount, SColorCodingSettings_GetChangedCount()));
    }

    [Fact]
    public void RecentlyUsedLists()
    {
        // Each recently used list is a separate service, so each Add export must reach only its
        // own list.
        MruList files = Native.Register(typeof(SMruFiles), new MruList()), builtIn = Native.Register(typeof(SMruBuiltInDotNetControls), new MruList());
        MruList dotNet = Native.Register(typeof(SMruDotNetControls), new MruList()), activeX = Native.Register(typeof(SMruActiveXControls), new MruList());
        MruList windows = Native.Register(typeof(SMruWindowsInternal), new MruList());
        // The int flag is stored as a bool: 1 becomes true.
        SMruFiles_Add(n.Str("a.vee"), 1);
        SMruBuiltInDotNetControls_Add(n.Str("Grid"), n.Str("sel"), n.Str("x1"), n.Str("x2"));
        SMruDotNetControls_Add(n.Str("Chart"), n.Str("sel2"), n.Str("y1"), n.Str("y2"));
        SMruActiveXControls_Add(n.Str("Gauge"), n.Str("sel3"), n.Str("z1"));
        SMruWindowsInternal_Add(2, (void*)0x50);
        Assert.Equal(new object[] { "a.vee", true }, files.Items.Single());
        Assert.Equal(new object[] { "Grid", "sel", "x1", "x2" }, builtIn.Items.Single());
        Assert.Equal(new object[] { "Chart", "sel2", "y1", "y2" }, dotNet.Items.Single());
        Assert.Equal(new object[] { "Gauge", "sel3", "z1" }, activeX.Items.Single());
        Assert.Equal(new object[] { 2, (IntPtr)0x50 }, windows.Items.Single());

        // Only three lists are emptied; the file list keeps its one entry.
        SMruDotNetControls_RemoveAll();
        SMruActiveXControls_RemoveAll();
        SMruWindowsInternal_RemoveAll();
        Assert.Equal(new[] { 1, 0, 0, 0 }, new[] { files.Items.Count, dotNet.Items.Count, activeX.Items.Count, windows.Items.Count });
    }

    [Fact]
    public void NoServiceRegistered()
    {
        foreach (Type id in new[] { typeof(SStatusBar), typeof(SOutputWindow), typeof(SApplication), typeof(SUserSettings), typeof(SColorCodingSettings), typeof(SMruFiles) })
        {
            // Registering null unregisters the service, so each export below finds no service.
            ServiceManager.Instance.AddService(id, null);
        }
        sbyte* name = n.Str("Any");
        Assert.Equal(new[] { 0, 0, 0 }, new[] { SStatusBar_get_ProgressBarVisible(), SStatusBar_get_StatusMessageUpdatesEnabled(), SStatusBar_get_CurrentStatusMessage(null, 0) });
        SStatusBar_WriteStatus(name);
        SOutputWindow_WriteLine(name, name);
        SMruFiles_Add(name, 0);
        Assert.True(SApplication_RaiseSolutionPrintRequestedEvent() == null);
        // With no service, ReadInt answers -1, while the existence, string and count queries
        // answer 0.
        Assert.Equal(new[] { 0, -1, 0, 0, 0 }, new[] { SUserSettings_SettingExists(name), SUserSettings_ReadInt(name), SUserSettings_ReadString(name, null, 0), SUserSettings_GetCurrentHomeDir(null, 0), SColorCodingSettings_GetChangedCount() });
        Assert.Equal(-1, SUserSettings_ReadPreferenceSettingInt(name));
        int value = -7;
        Assert.False(SUserSettings_ReadPreferenceSettingExecMode(name, &value) || SUserSettings_IsFirstTimeLaunching());
        Assert.Equal(-7, value);
        // A missing colour service gives index -1 and a null name for any position.
        Assert.Equal(-1, GetChangedDeviceColorIndexAt(0));
        Assert.True(GetChangedDeviceNameAt(0) == null);
    }
}
