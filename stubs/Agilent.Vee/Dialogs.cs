// Stand-in for VEE's IDE dialogs (Agilent.Vee.Ide.Dialogs): Forms that keep what the native side puts in them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Agilent.Vee.ObjectModel;

namespace Agilent.Vee.Ide.Dialogs
{
    public class DefaultPreferenceUserControl : UserControl
    {
        // The values are the native side's integers; no names are used by the callers.
        public enum HelpResourcesType { }
        public enum NumberFormat { }
        public enum RealFormat { }
        public enum TriggerMode { }
    }

    public class DefaultPreferencesDialog : Form
    {
        public ExecutionMode ExecMode { get; set; }
        public DefaultPreferenceUserControl.HelpResourcesType DotNetHelpResourcesType { get; set; }
        public DefaultPreferenceUserControl.NumberFormat NumberFormat { get; set; }
        public DefaultPreferenceUserControl.RealFormat RealFormat { get; set; }
        public DefaultPreferenceUserControl.TriggerMode TriggerMode { get; set; }
        public string HelpFilePath { get; set; }
        public string RootDirectory { get; set; }
        public string LogFile { get; set; }
        public bool AutoRouteLining { get; set; }
        public bool BinaryRuntime { get; set; }
        public bool CheckInstrumentAddress { get; set; }
        public bool CodeCompletion { get; set; }
        public bool CodeCompletionBIF { get; set; }
        public bool CodeCompletionCOM { get; set; }
        public bool CompilerWarning { get; set; }
        public bool DebugFeatures { get; set; }
        public bool DeleteVarAtPrerun { get; set; }
        public bool DisableVeeRuntimeCautionMessageBox { get; set; }
        public bool EnableColorCoding { get; set; }
        public bool MatchBracket { get; set; }
        public bool MatlabAvailable { get; set; }
        public bool OnlyShowMatlabWarningInOutputWindow { get; set; }
        public bool PrintCover { get; set; }
        public bool PrintHeaderIndex { get; set; }
        public bool PrintIOConfig { get; set; }
        public bool PrintProgramExplorer { get; set; }
        public bool ShowDescriptionIndicator { get; set; }
        public bool SupportLegacyIO { get; set; }
        public bool UseExternalMatlabEngine { get; set; }
        public bool WebServerEnabled { get; set; }
        public int AlignmentSpacing { get; set; }
        public int DataflowRate { get; set; }
        public int FractionDigit { get; set; }
        public int SignificantDigit { get; set; }
        public int Grayscale { get; set; }
        public int PortNumber { get; set; }
        public double ServerTimeout { get; set; }
        public float Magnification { get; set; }

        // The lists the native side fills, and the selections in them (CurrentIndex: printing elements).
        public List<(string Text, int Index, string ColorName, int DefaultIndex, int SelectedIndex, Color Color)> ColorElements { get; } = new List<(string, int, string, int, int, Color)>();
        public List<(string Text, int Index, string FontName, int FontSize, bool IsBold, bool IsItalic)> FontElements { get; } = new List<(string, int, string, int, bool, bool)>();
        public List<(string Text, int Index, bool CanItalic, bool CanBold, bool CanRegular, int CharSet)> FontTypes { get; } = new List<(string, int, bool, bool, bool, int)>();
        public List<(string Text, int Index)> FontSizes { get; } = new List<(string, int)>();
        public List<(string Text, int Index, int SelectedIndex)> PrintingElements { get; } = new List<(string, int, int)>();
        public List<(string Text, int Index)> GrayscaleElements { get; } = new List<(string, int)>();
        public List<(string Text, int Index, string InstallDir)> MatlabVersions { get; } = new List<(string, int, string)>();
        public List<string> ColorStrings { get; } = new List<string>();
        public List<string> FontStrings { get; } = new List<string>();
        public int CurrentIndex { get; set; } = -1;
        public int CurrentFontDisplayItem { get; set; } = -1;
        public int SelectedMatlabEngine { get; set; } = -1;
        public string SelectedFontName { get; private set; }
        public int SelectedFontSize { get; private set; }
        public int ColorChangesApplied { get; private set; }
        public int FontChangesApplied { get; private set; }
        public int PrintingChangesApplied { get; private set; }

        public string MatlabVersion => MatlabVersions.FirstOrDefault(v => v.Index == SelectedMatlabEngine).Text;
        public string MatlabEngineLocation => MatlabVersions.FirstOrDefault(v => v.Index == SelectedMatlabEngine).InstallDir;

        public void AddColorsScreenElement(string text, int index, string colorName, int defIndex, int selIndex, int r, int g, int b)
            => ColorElements.Add((text, index, colorName, defIndex, selIndex, Color.FromArgb(r, g, b)));
        public void AddFontsScreenElement(string text, int index, string fontName, int fontSize, bool isBold, bool isItalic)
            => FontElements.Add((text, index, fontName, fontSize, isBold, isItalic));
        public void AddFontsType(string text, int index, bool canItalic, bool canBold, bool canRegular, int charSet)
            => FontTypes.Add((text, index, canItalic, canBold, canRegular, charSet));
        public void AddFontsSize(string text, int index) => FontSizes.Add((text, index));
        public void AddInstalledMatlabVersion(string text, int index, string installDir) => MatlabVersions.Add((text, index, installDir));
        public void SetPrintingScreenElement(string text, int index, int selectedIndex) => PrintingElements.Add((text, index, selectedIndex));
        public void SetPrintingGrayscaleElement(string text, int index) => GrayscaleElements.Add((text, index));
        public void AppendColorString(string text) => ColorStrings.Add(text);
        public void AppendFontString(string text) => FontStrings.Add(text);
        public void ApplyChangedColorElement() => ColorChangesApplied++;
        public void ApplyChangedFontElement() => FontChangesApplied++;
        public void ApplyChangedPrintingElement() => PrintingChangesApplied++;

        public void SetFontType(string fontName, int fontSize)
        {
            SelectedFontName = fontName;
            SelectedFontSize = fontSize;
        }

        // Selects the printing element with that text (CurrentIndex becomes its index, or -1).
        public void SelectPrintingScreenElement(string text)
        {
            CurrentIndex = PrintingElements.Where(e => e.Text == text).Select(e => e.Index).DefaultIfEmpty(-1).First();
        }
    }

    public class DotNetCOMDialog : Form
    {
        private static DotNetCOMDialog instance;

        public static DotNetCOMDialog GetInstance => instance ?? (instance = new DotNetCOMDialog());

        public List<(string Name, IntPtr Tag)> DotNetReferences { get; } = new List<(string, IntPtr)>();
        public List<(string Name, IntPtr Tag)> COMReferences { get; } = new List<(string, IntPtr)>();
        public List<string> DotNetSelectedItems { get; } = new List<string>();
        public List<(string Name, IntPtr Tag)> COMSelectedItems { get; } = new List<(string, IntPtr)>();
        public string SelectedDotNetNewReference { get; private set; }
        public string SelectedCOMNewReference { get; private set; }
        public bool DotNetTabEnabled { get; private set; }
        public bool COMTabEnabled { get; private set; }
        // Label and group box texts, keyed by the name after "Update" (e.g. "COMLabelClsid").
        public Dictionary<string, string> Texts { get; } = new Dictionary<string, string>();

        public int DotNetListViewItemsSize => DotNetReferences.Count;
        public int COMListViewItemsSize => COMReferences.Count;

        public void AddDotNetReferences(string name, IntPtr tag) => DotNetReferences.Add((name, tag));
        public void AddCOMReferences(string name, IntPtr tag) => COMReferences.Add((name, tag));
        public void MoveToDotNetSelectedItemsListView(string name) => DotNetSelectedItems.Add(name);
        public void MoveToCOMSelectedItemsListView(string name, IntPtr tag) => COMSelectedItems.Add((name, tag));
        public void SelectDotNetNewReference(string name) => SelectedDotNetNewReference = name;
        public void SelectCOMNewReference(string name) => SelectedCOMNewReference = name;
        public void EnableDotNetTab() => DotNetTabEnabled = true;
        public void EnableCOMTab() => COMTabEnabled = true;
        public void UpdateDotNetGroupboxTitle(string text) => Texts["DotNetGroupboxTitle"] = text;
        public void UpdateDotNetLabelLocation(string text) => Texts["DotNetLabelLocation"] = text;
        public void UpdateDotNetLabelVersion(string text) => Texts["DotNetLabelVersion"] = text;
        public void UpdateDotNetLabelCulture(string text) => Texts["DotNetLabelCulture"] = text;
        public void UpdateDotNetLabelPublicToken(string text) => Texts["DotNetLabelPublicToken"] = text;
        public void UpdateCOMGroupboxTitle(string text) => Texts["COMGroupboxTitle"] = text;
        public void UpdateCOMLabelLocation(string text) => Texts["COMLabelLocation"] = text;
        public void UpdateCOMLabelPrimaryInteropTitle(string text) => Texts["COMLabelPrimaryInteropTitle"] = text;
        public void UpdateCOMLabelPrimaryInterop(string text) => Texts["COMLabelPrimaryInterop"] = text;
        public void UpdateCOMLabelVersionTitle(string text) => Texts["COMLabelVersionTitle"] = text;
        public void UpdateCOMLabelVersion(string text) => Texts["COMLabelVersion"] = text;
        public void UpdateCOMLabelLanguage(string text) => Texts["COMLabelLanguage"] = text;
        public void UpdateCOMLabelClsid(string text) => Texts["COMLabelClsid"] = text;
        public void UpdateCOMLabelCulture(string text) => Texts["COMLabelCulture"] = text;
        public void UpdateCOMLabelPublicToken(string text) => Texts["COMLabelPublicToken"] = text;
    }

    public interface IActiveXControlView
    {
        void MoveToSelectedItemsList(string clsid);
    }

    public class ActiveXControlDialog : Form, IActiveXControlView
    {
        private static ActiveXControlDialog instance;

        public static ActiveXControlDialog Instance => instance ?? (instance = new ActiveXControlDialog());

        public List<string> SelectedClsids { get; } = new List<string>();

        public void MoveToSelectedItemsList(string clsid) => SelectedClsids.Add(clsid);
    }

    public interface IImportDotNetNamespacesView
    {
        void AddReferenceItem(string name, string assembly, bool isSelected);
    }

    public class ImportDotNetNamespacesDialog : Form, IImportDotNetNamespacesView
    {
        public List<(string Name, string Assembly, bool IsSelected)> ReferenceItems { get; } = new List<(string, string, bool)>();

        public void AddReferenceItem(string name, string assembly, bool isSelected) => ReferenceItems.Add((name, assembly, isSelected));
    }
}
