// Stand-in for VEE's IDE services (application, status bar, output, settings, MRU, commands, find results, windows...) and its debugger.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Agilent.Vee.Ide.ToolWindows;
using Agilent.Vee.ObjectModel;
using Agilent.Vee.Services;

namespace Agilent.Vee.Ide.Services
{
    public enum StatusBarMessageImportance
    {
        Low,
        Medium,
        High
    }

    public enum SelectionType
    {
        NullSelection
    }

    public interface IStatusBar
    {
        string CurrentStatusMessage { get; }
        bool LocationPanelVisible { get; set; }
        bool ProgressBarVisible { get; set; }
        bool SizePanelVisible { get; set; }
        bool StatusMessageUpdatesEnabled { get; set; }
        void UpdateProgress(int percentComplete);
        void UpdateLocationPanel(int left, int top);
        void UpdateSizePanel(int width, int height);
        void WriteStatus(string message);
        void WriteStatus(string message, StatusBarMessageImportance importance);
        void WriteStatus(string message, StatusBarMessageImportance importance, int millisecondsToDisplay);
        void WriteStatusAfterDelay(string message, StatusBarMessageImportance importance, int millisecondsToDelay);
    }

    public interface IOutputWindow
    {
        IOutputWindowPane ActivePane { get; set; }
        IOutputWindowPane GetPane(string name);
        void ClearAllPanes();
    }

    public interface IOutputWindowPane
    {
        void Write(string text);
        void WriteLine(string text);
        void Clear();
    }

    public interface ITrackSelectionInternal
    {
        void RaiseSelectionChangedEvent(SelectionType selection);
    }

    public interface IPropertiesWindowInternal
    {
        void RaiseUpdatePropertyDescriptorsEvent();
        void RaiseUpdateCarrierRClickContextProperty(IntPtr carrier);
        void RaiseSetFocusToDefaultPropertyEvent();
    }

    public interface IHttpServerInternal
    {
        void RaiseStartedEvent();
        void RaiseStoppedEvent();
        void RaiseErrorOccurredEvent();
        void RaiseProcessingWebRequestEvent(HttpProcessingWebRequestEventArgs args);
        void RaiseProcessingViewRequestEvent(HttpProcessingViewRequestEventArgs args);
        void RaiseProcessedViewRequestEvent();
    }

    public interface IUserSettingsInternal
    {
        string VeeUserFolderPath { get; }
        string CurrentVersionHomeDir { get; }
        bool IsFirstTimeLaunching { get; }
    }

    public interface IColorCodingSettings
    {
        bool IsCCTreeViewInitialized();
        void SetInitialized(bool initialized);
        void AddNode(string name, string parentName, string colorName, int colorIndex, int r, int g, int b);
        void SetSelectedColor(string name, int colorIndex, int r, int g, int b);
        void SetDeviceColor(string name, string colorName, int colorIndex, int r, int g, int b);
        bool Change();
        int GetChangedCount();
        int GetChangedDeviceColorIndexAt(int index);
        string GetChangedDeviceNameAt(int index);
        void Reset();
        void Export();
        void Import();
        void WriteColorCoding(string name, string value);
    }

    public interface IMruFiles
    {
        void Add(string fileName, bool isMerge);
    }

    public interface IMruControls
    {
        void Add(string name, string selectorName, string execArg1, string execArg2);
        void Add(string name, string selectorName, string execArg1);
        void RemoveAll();
    }

    public interface IMruWindowsInternal
    {
        void Add(int index, IntPtr veeWindow);
        void RemoveAll();
    }

    public interface ICallStackWindow
    {
        void RequestAddOneItem(string item, IntPtr device, bool isActive);
    }

    public interface ICommandBarManager
    {
        void RaiseCommand(string command);
    }

    public interface IModalBehaviorInternal
    {
        void RaiseModalBehavoirChangedEvent(bool isModal);
        int ShowMessageBox(string message, string title, int buttons, int icon, int defaultButton);
    }

    public interface IProfilerInternal
    {
        void SetProfilerData(string data, int row, int column, int image, IntPtr userFunctionTag);
        void RemoveProfilerData(int tag);
        void UpdateProfilerState();
        void ProfilerClosed();
        void HighlightProfilerLastSelectedItem();
    }

    public interface IProgramExplorerInternal
    {
        void ShowDragDropContextMenu();
    }

    public interface ILxiWebBrowser
    {
        void AddLxiAddress(string address);
    }

    public interface IFindResultsInternal
    {
        void SetSummary(string summary);
        void SetName(string name);
        void SetScope(string scope);
        void SetAdvance(bool isAdvance);
        void ClearFindData();
        void SetFindData(string data, int row, int column);
        void DisplayFindData();
        void FindButtonState(bool enable);
    }

    public interface IWindowManager
    {
        IWin32Window MainWindow { get; }
        ToolWindowCollection ToolWindows { get; }
    }

    public interface IWindowManagerInternal
    {
        void CreateToolWindowById(ToolWindowId id);
        void RaiseClientViewChangedEvent();
        void UpdateWindowsTitleFromPP(string title);
    }

    // Registered under SApplication; the host sets Solution. Commands is the service registered under SCommandBarManager.
    public class IdeApplication : CallRecorder, IApplication
    {
        public ISolution Solution { get; set; }
        public ViewMode ViewMode { get; private set; }
        public ICommandBarManager Commands => ServiceManager.Instance.GetService(typeof(SCommandBarManager)) as ICommandBarManager;
        public event EventHandler<ServiceCall> SolutionOpening, SolutionOpened, SolutionClosing, SolutionClosed, SolutionNameChanged, ViewModeChanged;
        // A subscriber supplies the text to print by setting the call's Answer (a string).
        public event EventHandler<ServiceCall> SolutionPrintRequested;
        public void RaiseSolutionOpeningEvent() => Record(SolutionOpening);
        public void RaiseSolutionOpenedEvent() => Record(SolutionOpened);
        public void RaiseSolutionClosingEvent() => Record(SolutionClosing);
        public void RaiseSolutionClosedEvent() => Record(SolutionClosed);
        public void RaiseSolutionNameChangedEvent() => Record(SolutionNameChanged);
        public string RaiseSolutionPrintRequestedEvent() => Record(SolutionPrintRequested).Answer as string;
        public void RaiseViewModeChanged(ViewMode viewMode)
        {
            ViewMode = viewMode;
            Record(ViewModeChanged, new object[] { viewMode });
        }
    }

    public class StatusBar : IStatusBar
    {
        public string CurrentStatusMessage { get; private set; }
        public StatusBarMessageImportance CurrentImportance { get; private set; }
        public int CurrentMillisecondsToDisplay { get; private set; }
        public bool LocationPanelVisible { get; set; }
        public bool ProgressBarVisible { get; set; }
        public bool SizePanelVisible { get; set; }
        public bool StatusMessageUpdatesEnabled { get; set; } = true;
        public int Progress { get; private set; }
        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        // Raised after each message written (the delayed ones too).
        public event EventHandler StatusWritten;
        public void UpdateProgress(int percentComplete) => Progress = percentComplete;
        public void UpdateLocationPanel(int left, int top)
        {
            Left = left;
            Top = top;
        }
        public void UpdateSizePanel(int width, int height)
        {
            Width = width;
            Height = height;
        }
        public void WriteStatus(string message) => WriteStatus(message, StatusBarMessageImportance.Medium, 0);
        public void WriteStatus(string message, StatusBarMessageImportance importance) => WriteStatus(message, importance, 0);
        public void WriteStatus(string message, StatusBarMessageImportance importance, int millisecondsToDisplay)
        {
            if (!StatusMessageUpdatesEnabled)
            {
                return;
            }
            CurrentStatusMessage = message;
            CurrentImportance = importance;
            CurrentMillisecondsToDisplay = millisecondsToDisplay;
            StatusWritten?.Invoke(this, EventArgs.Empty);
        }
        public void WriteStatusAfterDelay(string message, StatusBarMessageImportance importance, int millisecondsToDelay)
        {
            Task.Delay(Math.Max(0, millisecondsToDelay)).ContinueWith(t => WriteStatus(message, importance));
        }
    }

    // The host creates the panes.
    public class OutputWindow : IOutputWindow
    {
        public Dictionary<string, OutputWindowPane> Panes { get; } = new Dictionary<string, OutputWindowPane>();
        public IOutputWindowPane ActivePane { get; set; }
        public OutputWindowPane CreatePane(string name) => Panes[name] = new OutputWindowPane(name);
        public IOutputWindowPane GetPane(string name) => Panes.TryGetValue(name, out OutputWindowPane pane) ? pane : null;
        public void ClearAllPanes()
        {
            foreach (OutputWindowPane pane in Panes.Values)
            {
                pane.Clear();
            }
        }
    }

    public class OutputWindowPane : IOutputWindowPane
    {
        private readonly StringBuilder text = new StringBuilder();
        public OutputWindowPane(string name)
        {
            Name = name;
        }
        public string Name { get; }
        public string Text => text.ToString();
        public void Write(string value) => text.Append(value);
        public void WriteLine(string value) => text.Append(value).Append('\n');
        public void Clear() => text.Clear();
    }

    public class TrackSelection : CallRecorder, ITrackSelectionInternal
    {
        public SelectionType Selection { get; private set; }
        public event EventHandler<ServiceCall> SelectionChanged;
        public void RaiseSelectionChangedEvent(SelectionType selection)
        {
            Selection = selection;
            Record(SelectionChanged, new object[] { selection });
        }
    }

    public class PropertiesWindow : CallRecorder, IPropertiesWindowInternal
    {
        public event EventHandler<ServiceCall> UpdatePropertyDescriptors, UpdateCarrierRClickContextProperty, SetFocusToDefaultProperty;
        public void RaiseUpdatePropertyDescriptorsEvent() => Record(UpdatePropertyDescriptors);
        public void RaiseUpdateCarrierRClickContextProperty(IntPtr carrier) => Record(UpdateCarrierRClickContextProperty, new object[] { carrier });
        public void RaiseSetFocusToDefaultPropertyEvent() => Record(SetFocusToDefaultProperty);
    }

    public class HttpServer : CallRecorder, IHttpServerInternal
    {
        public bool IsRunning { get; private set; }
        public event EventHandler<ServiceCall> Started, Stopped, ErrorOccurred, ProcessingWebRequest, ProcessingViewRequest, ProcessedViewRequest;
        public void RaiseStartedEvent()
        {
            IsRunning = true;
            Record(Started);
        }
        public void RaiseStoppedEvent()
        {
            IsRunning = false;
            Record(Stopped);
        }
        public void RaiseErrorOccurredEvent() => Record(ErrorOccurred);
        public void RaiseProcessingWebRequestEvent(HttpProcessingWebRequestEventArgs args) => Record(ProcessingWebRequest, new object[] { args });
        public void RaiseProcessingViewRequestEvent(HttpProcessingViewRequestEventArgs args) => Record(ProcessingViewRequest, new object[] { args });
        public void RaiseProcessedViewRequestEvent() => Record(ProcessedViewRequest);
    }

    // Typed values by section and name; reading a missing name answers default(T) (null for a string).
    public class UserSettings : IUserSettings, IUserSettingsInternal
    {
        public Dictionary<(UserSettingSection Section, string Name), object> Values { get; } = new Dictionary<(UserSettingSection Section, string Name), object>();
        public string VeeUserFolderPath { get; set; }
        public string CurrentVersionHomeDir { get; set; }
        public bool IsFirstTimeLaunching { get; set; }
        public T Read<T>(UserSettingSection section, string name) => Read(section, name, default(T));
        public T Read<T>(UserSettingSection section, string name, T defaultValue) => Values.TryGetValue((section, name), out object value) ? (T)value : defaultValue;
        public void Write<T>(UserSettingSection section, string name, T value) => Values[(section, name)] = value;
        public bool SettingExists(UserSettingSection section, string name) => Values.ContainsKey((section, name));
    }

    public class ColorEntry
    {
        public ColorEntry(string name, string parentName, string colorName, int colorIndex, int r, int g, int b)
        {
            Name = name;
            ParentName = parentName;
            ColorName = colorName;
            ColorIndex = colorIndex;
            R = r;
            G = g;
            B = b;
        }
        public string Name { get; }
        public string ParentName { get; }
        public string ColorName { get; }
        public int ColorIndex { get; }
        public int R { get; }
        public int G { get; }
        public int B { get; }
    }

    // Tree nodes and device colours as ColorEntry; SetDeviceColor replaces an earlier change of the same device.
    public class ColorCodingSettings : IColorCodingSettings
    {
        public List<ColorEntry> Nodes { get; } = new List<ColorEntry>();
        public List<ColorEntry> ChangedDevices { get; } = new List<ColorEntry>();
        public Dictionary<string, string> ColorCoding { get; } = new Dictionary<string, string>();
        public ColorEntry SelectedColor { get; private set; }
        public bool Initialized { get; private set; }
        public int ExportCount { get; private set; }
        public int ImportCount { get; private set; }
        public bool IsCCTreeViewInitialized() => Initialized;
        public void SetInitialized(bool initialized) => Initialized = initialized;
        public void AddNode(string name, string parentName, string colorName, int colorIndex, int r, int g, int b) => Nodes.Add(new ColorEntry(name, parentName, colorName, colorIndex, r, g, b));
        public void SetSelectedColor(string name, int colorIndex, int r, int g, int b) => SelectedColor = new ColorEntry(name, null, null, colorIndex, r, g, b);
        public void SetDeviceColor(string name, string colorName, int colorIndex, int r, int g, int b)
        {
            ChangedDevices.RemoveAll(d => d.Name == name);
            ChangedDevices.Add(new ColorEntry(name, null, colorName, colorIndex, r, g, b));
        }
        public bool Change() => ChangedDevices.Count > 0;
        public int GetChangedCount() => ChangedDevices.Count;
        public int GetChangedDeviceColorIndexAt(int index) => ChangedAt(index)?.ColorIndex ?? -1;
        public string GetChangedDeviceNameAt(int index) => ChangedAt(index)?.Name;
        private ColorEntry ChangedAt(int index) => index >= 0 && index < ChangedDevices.Count ? ChangedDevices[index] : null;
        public void Reset() => ChangedDevices.Clear();
        public void Export() => ExportCount++;
        public void Import() => ImportCount++;
        public void WriteColorCoding(string name, string value) => ColorCoding[name] = value;
    }

    // One class for every MRU list (files, .NET/ActiveX controls, windows): each Add appends its arguments, in call order.
    public class MruList : IMruFiles, IMruControls, IMruWindowsInternal
    {
        public List<object[]> Items { get; } = new List<object[]>();
        public void Add(string fileName, bool isMerge) => Items.Add(new object[] { fileName, isMerge });
        public void Add(string name, string selectorName, string execArg1, string execArg2) => Items.Add(new object[] { name, selectorName, execArg1, execArg2 });
        public void Add(string name, string selectorName, string execArg1) => Items.Add(new object[] { name, selectorName, execArg1 });
        public void Add(int index, IntPtr veeWindow) => Items.Add(new object[] { index, veeWindow });
        public void RemoveAll() => Items.Clear();
    }

    public class CallStackWindow : ICallStackWindow
    {
        public List<(string Item, IntPtr Device, bool IsActive)> Items { get; } = new List<(string Item, IntPtr Device, bool IsActive)>();
        public void RequestAddOneItem(string item, IntPtr device, bool isActive) => Items.Add((item, device, isActive));
    }

    public class CommandBarManager : CallRecorder, ICommandBarManager
    {
        public List<string> Commands { get; } = new List<string>();
        public event EventHandler<ServiceCall> Command;
        public void RaiseCommand(string command)
        {
            Commands.Add(command);
            Record(Command, new object[] { command });
        }
    }

    public class ModalBehavior : CallRecorder, IModalBehaviorInternal
    {
        public bool IsModal { get; private set; }
        public event EventHandler<ServiceCall> ModalBehavoirChanged, MessageBoxShown;
        public void RaiseModalBehavoirChangedEvent(bool isModal)
        {
            IsModal = isModal;
            Record(ModalBehavoirChanged, new object[] { isModal });
        }
        public int ShowMessageBox(string message, string title, int buttons, int icon, int defaultButton) => ShowMessage(MessageBoxShown, message, title, buttons, icon, defaultButton);
    }

    // Profiler cells by (row, column); RemoveProfilerData drops the cells of that user function tag (its low 32 bits, as the
    // engine's int carries it); the rest is logged.
    public class Profiler : CallRecorder, IProfilerInternal
    {
        public Dictionary<(int Row, int Column), (string Data, int Image, IntPtr Tag)> Data { get; } = new Dictionary<(int Row, int Column), (string Data, int Image, IntPtr Tag)>();
        public void SetProfilerData(string data, int row, int column, int image, IntPtr userFunctionTag) => Data[(row, column)] = (data, image, userFunctionTag);
        public void RemoveProfilerData(int tag)
        {
            foreach (var cell in new List<(int Row, int Column)>(Data.Keys))
            {
                if ((int)Data[cell].Tag.ToInt64() == tag)
                {
                    Data.Remove(cell);
                }
            }
        }
        public void UpdateProfilerState() => Record(null);
        public void ProfilerClosed() => Record(null);
        public void HighlightProfilerLastSelectedItem() => Record(null);
    }

    public class ProgramExplorer : CallRecorder, IProgramExplorerInternal
    {
        public void ShowDragDropContextMenu() => Record(null);
    }

    public class LxiWebBrowser : ILxiWebBrowser
    {
        public List<string> Addresses { get; } = new List<string>();
        public void AddLxiAddress(string address) => Addresses.Add(address);
    }

    public class FindResults : IFindResultsInternal
    {
        public string Summary { get; private set; }
        public string Name { get; private set; }
        public string Scope { get; private set; }
        public bool IsAdvance { get; private set; }
        public bool Displayed { get; private set; }
        public bool FindButtonEnabled { get; private set; }
        public Dictionary<(int Row, int Column), string> Data { get; } = new Dictionary<(int Row, int Column), string>();
        public void SetSummary(string summary) => Summary = summary;
        public void SetName(string name) => Name = name;
        public void SetScope(string scope) => Scope = scope;
        public void SetAdvance(bool isAdvance) => IsAdvance = isAdvance;
        public void SetFindData(string data, int row, int column) => Data[(row, column)] = data;
        public void DisplayFindData() => Displayed = true;
        public void FindButtonState(bool enable) => FindButtonEnabled = enable;
        public void ClearFindData()
        {
            Data.Clear();
            Displayed = false;
        }
    }

    // The host sets MainWindow (a Form, say) and may add tool windows; CreateToolWindowById adds one.
    public class WindowManager : CallRecorder, IWindowManager, IWindowManagerInternal
    {
        public IWin32Window MainWindow { get; set; }
        public ToolWindowCollection ToolWindows { get; } = new ToolWindowCollection();
        public string WindowTitle { get; private set; }
        public event EventHandler<ServiceCall> ClientViewChanged;
        public void CreateToolWindowById(ToolWindowId id) => ToolWindows.Add(id);
        public void RaiseClientViewChangedEvent() => Record(ClientViewChanged);
        public void UpdateWindowsTitleFromPP(string title) => WindowTitle = title;
    }
}

namespace Agilent.Vee.Ide
{
    // Registered under SDebugger. Breakpoints and run counts by nport device.
    public class VeeDebugger
    {
        public HashSet<int> ActiveBreakpoints { get; } = new HashSet<int>();
        public Dictionary<int, int> RunCounts { get; } = new Dictionary<int, int>();
        public List<int> SymbolTableUpdates { get; } = new List<int>();
        public List<int> PrintedMessages { get; } = new List<int>();
        public void ActivateBreakpoint(int nportDevice) => ActiveBreakpoints.Add(nportDevice);
        public void DeactivateBreakpoint(int nportDevice) => ActiveBreakpoints.Remove(nportDevice);
        public void ResetRunCount(int nportDevice, int resetValue) => RunCounts[nportDevice] = resetValue;
        public void UpdateRunCount(int nportDevice, int updateValue) => RunCounts[nportDevice] = updateValue;
        public void UpdateSymbolTable(int nportDevice) => SymbolTableUpdates.Add(nportDevice);
        public void PrintMessage(int nportDevice) => PrintedMessages.Add(nportDevice);
        public int BreakpointsCount() => ActiveBreakpoints.Count;
    }
}
