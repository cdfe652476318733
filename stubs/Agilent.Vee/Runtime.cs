// Stand-in for VEE's runtime helpers: the native engine's calls back, Win32 calls, process statistics, error reports.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Agilent.Vee.VeerunInterop
{
    // A caution or error the engine would show: its kind ("Caution"/"Error"), title or number, and the lines gathered.
    public class VeerunReport
    {
        public string Kind;
        public string Title;
        public short ErrorNumber;
        public bool CancelDisabled;
        public List<string> Lines;
    }

    public class AssemblySymbolTable
    {
        public readonly List<string> Namespaces = new List<string>();
        public readonly Dictionary<string, IntPtr> Types = new Dictionary<string, IntPtr>();
    }

    public static class VeerunNativeMethods
    {
        public static readonly List<string> CautionInfo = new List<string>();
        public static readonly List<string> ErrorInfo = new List<string>();
        public static readonly List<VeerunReport> Reports = new List<VeerunReport>();
        public static bool CautionCancelDisabled;
        public static readonly Dictionary<IntPtr, AssemblySymbolTable> SymbolTables = new Dictionary<IntPtr, AssemblySymbolTable>();
        public static readonly List<IntPtr> HelpDirRequests = new List<IntPtr>();
        // Filled by the host: simple assembly name -> the engine's ASSEMBLYINFO pointer.
        public static readonly Dictionary<string, IntPtr> ReferencedAssemblies = new Dictionary<string, IntPtr>(StringComparer.OrdinalIgnoreCase);
        static long nextTable;

        public static void addCautionInfo(string info)
        {
            CautionInfo.Add(info);
        }

        public static void addErrorInfo(string info)
        {
            ErrorInfo.Add(info);
        }

        public static void disableCautionCancel()
        {
            CautionCancelDisabled = true;
        }

        public static void reportCaution(string title)
        {
            Reports.Add(new VeerunReport { Kind = "Caution", Title = title, CancelDisabled = CautionCancelDisabled, Lines = new List<string>(CautionInfo) });
            CautionInfo.Clear();
            CautionCancelDisabled = false;
        }

        public static void reportError(short errorNumber)
        {
            Reports.Add(new VeerunReport { Kind = "Error", Title = "Error " + errorNumber, ErrorNumber = errorNumber, Lines = new List<string>(ErrorInfo) });
            ErrorInfo.Clear();
        }

        // The number whose help topic ReportGetVee2NetError's text names ("Error 758").
        public static short veeErrorNumberForeDotNetGetVee2Net()
        {
            return 758;
        }

        public static IntPtr createAssemblySymbolTable()
        {
            IntPtr handle = new IntPtr(++nextTable);
            SymbolTables[handle] = new AssemblySymbolTable();
            return handle;
        }

        public static void addNamespaceSymbolToAssemblySymbolTable(IntPtr table, string ns)
        {
            SymbolTables[table].Namespaces.Add(ns);
        }

        public static void addTypeSymbolToAssemblySymbolTable(IntPtr table, string typeName, IntPtr typeHandle)
        {
            SymbolTables[table].Types[typeName] = typeHandle;
        }

        public static void removeTypeSymbolFromAssemblySymbolTable(IntPtr table, string typeName)
        {
            SymbolTables[table].Types.Remove(typeName);
        }

        // The engine would fill the struct's help dir; the stand-in records which struct was asked.
        public static void getInteropAssemblyHelpDir(IntPtr assemblyInfo)
        {
            HelpDirRequests.Add(assemblyInfo);
        }

        public static IntPtr getReferencedAssemblyBySimpleName(string simpleName)
        {
            return ReferencedAssemblies.TryGetValue(simpleName, out IntPtr info) ? info : IntPtr.Zero;
        }
    }
}

namespace Agilent.Vee.Win32Interop
{
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }

    // No user32 here: messages and focus go to the WinForms control that owns the handle.
    public static class Win32NativeMethods
    {
        const int EM_HIDESELECTION = 1087;

        /// <summary>
        /// Here any other message, or a handle that no TextBoxBase owns, is dropped and zero is
        /// always returned, whereas the Win32 SendMessage delivers every message to the window
        /// procedure and returns its result.
        /// </summary>
        public static IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, int lParam)
        {
            if (msg == EM_HIDESELECTION && Control.FromHandle(hWnd) is TextBoxBase textBox)
            {
                textBox.HideSelection = wParam != 0;
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// The previous handle comes from the active form's chain of ActiveControl and is returned
        /// even when no control owns hWnd, whereas Win32 SetFocus returns the window that had
        /// keyboard focus, or NULL for an invalid hWnd.
        /// </summary>
        public static IntPtr SetFocus(IntPtr hWnd)
        {
            Control previous = Form.ActiveForm;
            while (previous is ContainerControl container && container.ActiveControl != null)
            {
                previous = container.ActiveControl;
            }
            IntPtr previousHandle = previous != null ? previous.Handle : IntPtr.Zero;
            Control.FromHandle(hWnd)?.Focus();
            return previousHandle;
        }
    }
}

namespace Agilent.Vee.ProcessStatistics
{
    public static class ProcessStatsLogger
    {
        public static int ForceOutputEveryNIterations { get; set; }
        public static int ForceOutputOnInterval { get; set; }
        public static TextWriter Log { get; set; } = Console.Error;
        public static string LastLine { get; private set; }
        static DateTime lastOutput = DateTime.MinValue;

        public static void LogStats(int iter)
        {
            LogStats(iter, false);
        }

        // Writes when forced, when iter is a multiple of ForceOutputEveryNIterations, or when ForceOutputOnInterval ms
        // have passed since the last line (never written counts as passed).
        public static void LogStats(int iter, bool forceOutput)
        {
            if (!forceOutput && !(ForceOutputEveryNIterations > 0 && iter % ForceOutputEveryNIterations == 0)
                && !(ForceOutputOnInterval > 0 && (DateTime.UtcNow - lastOutput).TotalMilliseconds >= ForceOutputOnInterval))
            {
                return;
            }
            using (Process p = Process.GetCurrentProcess())
            {
                LastLine = string.Format("iter {0}: working set {1} bytes, CPU {2} ms, handles {3}, threads {4}",
                    iter, p.WorkingSet64, (long)p.TotalProcessorTime.TotalMilliseconds, p.HandleCount, p.Threads.Count);
            }
            Log.WriteLine(LastLine);
            lastOutput = DateTime.UtcNow;
        }
    }
}

namespace Agilent.Vee.Diagnostics.ErrorReporting
{
    // Writes the report to a file in ReportFolder instead of sending it.
    public static class ErrorReporter
    {
        public static string ReportFolder { get; set; } = Path.GetTempPath();
        public static string LastReportPath { get; private set; }

        public static void SendReport(string minidumpPath, string callStackPath, string errorInfo)
        {
            Directory.CreateDirectory(ReportFolder);
            string path = Path.Combine(ReportFolder, "VeeErrorReport-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllLines(path, new[] { "Minidump: " + minidumpPath, "Call stack: " + callStackPath, "Error info: " + errorInfo });
            LastReportPath = path;
        }
    }
}
