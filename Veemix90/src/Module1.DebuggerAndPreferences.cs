/*
 * Forwards calls from callers that identify objects by an integer to the registered debugger
 * service, and reads or writes settings on a preferences dialog that is reached through a GCHandle
 * passed as a raw pointer. Each debugger helper looks up the service again on every call. When no
 * debugger is registered, it does nothing, or returns 0. Each dialog helper turns the pointer back
 * into a GCHandle, reads its target, casts it to DefaultPreferencesDialog and forwards exactly one
 * property or method. Getters return a fixed fallback when the target is null. No state is kept
 * between calls and no handle is allocated or freed here, so whoever created the handle must keep
 * it allocated while these helpers can receive it.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Resources;

using Agilent.Vee.ObjectModel;
using Agilent.Vee.Services;
using Agilent.Vee.VeerunInterop;
using Agilent.Vee.Ide;
using Agilent.Vee.Ide.Dialogs;

internal partial class Module1
{
    #region debugger control

    // debugger control functions

    // Activate breakpoint for an object specified by the nPortDevice.
    internal static void SDebugger_ActivateBreakpoint(int aNPortDevice)
    {
        // The service is fetched on every call rather than cached, so a debugger registered or
        // replaced later is picked up. A missing service gives null, but the explicit cast throws
        // InvalidCastException if the object registered under SDebugger is not a VeeDebugger.
        VeeDebugger debugger = null;
        debugger = (VeeDebugger)(ServiceManager.Instance.GetService(typeof(SDebugger)));
        // With no debugger service the request is dropped silently, and the caller gets no signal
        // that the breakpoint was not activated.
        if (debugger != null)
        {
            // aNPortDevice is passed through unchanged; any lookup or validation of the identifier
            // happens inside the debugger, not here.
            debugger.ActivateBreakpoint(aNPortDevice);
        }
    }

    // Deactivate breakpoint for an object specified by the nPortDevice.
    internal static void SDebugger_DeactivateBreakpoint(int aNPortDevice)
    {
        // Same per-call lookup as the activate helper, so activate and deactivate always reach
        // whichever debugger is current at the moment of each call.
        VeeDebugger debugger = null;
        debugger = (VeeDebugger)(ServiceManager.Instance.GetService(typeof(SDebugger)));
        if (debugger != null)
        {
            // Nothing here checks whether a breakpoint was active for this identifier; how a
            // deactivate of an inactive one behaves is up to the debugger.
            debugger.DeactivateBreakpoint(aNPortDevice);
        }
    }

    // Reset the breakpoint run count for an object specified by the nPortDevice.
    internal static void SDebugger_ResetRunCount(int aNPortDevice, int resetValue)
    {
        // resetValue is handed over as is; zero or negative values are not filtered here, so their
        // meaning is decided by the debugger.
        VeeDebugger debugger = null;
        debugger = (VeeDebugger)(ServiceManager.Instance.GetService(typeof(SDebugger)));
        if (debugger != null)
        {
            debugger.ResetRunCount(aNPortDevice, resetValue);
        }
    }

    // Update the breakpoint run count for an object specified by the nPortDevice.
    internal static void SDebugger_UpdateRunCount(int aNPortDevice, int updateValue)
    {
        // Differs from the reset helper only in calling UpdateRunCount; both pass the value
        // verbatim, so how an update differs from a reset is defined by the debugger.
        VeeDebugger debugger = null;
        debugger = (VeeDebugger)(ServiceManager.Instance.GetService(typeof(SDebugger)));
        if (debugger != null)
        {
            debugger.UpdateRunCount(aNPortDevice, updateValue);
        }
    }

    // Update the symbol table for an object specified by the nPortDevice.
    internal static void SDebugger_UpdateSymbolTable(int aNPortDevice)
    {
        // Same lookup-then-forward pattern; with no debugger registered the symbol table is simply
        // not updated and no error is raised.
        VeeDebugger debugger = null;
        debugger = (VeeDebugger)(ServiceManager.Instance.GetService(typeof(SDebugger)));
        if (debugger != null)
        {
            debugger.UpdateSymbolTable(aNPortDevice);
        }
    }

    // Print messages about the breakpoint for an object specified by the nPortDevice.
    internal static void SDebugger_PrintMessage(int aNPortDevice)
    {
        // Output goes wherever the debugger's PrintMessage sends it; without a debugger no message
        // appears at all.
        VeeDebugger debugger = null;
        debugger = (VeeDebugger)(ServiceManager.Instance.GetService(typeof(SDebugger)));
        if (debugger != null)
        {
            debugger.PrintMessage(aNPortDevice);
        }
    }

    // Return number of break points.

    internal static int SDebugger_BreakpointsCount()
    {
        VeeDebugger debugger = null;
        // nRet starts at 0 so that a missing debugger service reads as "no breakpoints", which a
        // caller cannot tell apart from a debugger that truly has none.
        int nRet = 0;

        debugger = (VeeDebugger)(ServiceManager.Instance.GetService(typeof(SDebugger)));
        if (debugger != null)
        {
            nRet = debugger.BreakpointsCount();
        }

        return nRet;
    }

    #endregion

    #region Preference Dialog UI controls

    // Preference Dialog

    internal unsafe static void SetExecMode(void* controlPtr, int execMode)
    {
        // Every dialog helper below repeats this sequence: recover the GCHandle from the pointer,
        // read Target, cast to DefaultPreferencesDialog, then touch one member.
        DefaultPreferencesDialog dialog = null;
        object target = null;
        dialog = null;
        // The pointer must be the IntPtr form of a GCHandle that is still allocated. Converting a
        // zero pointer, or reading Target from a freed handle, throws InvalidOperationException
        // instead of reaching the no-op path.
        GCHandle h = (GCHandle)(IntPtr)controlPtr;
        target = h.Target;
        // Target is null when the handle holds no object, for instance a weak handle whose dialog
        // has already been collected; the setter then returns without doing anything.
        if (target != null)
        {
            // The cast throws InvalidCastException if the handle refers to any other type, so only
            // handles to this dialog may be passed to these helpers.
            dialog = (DefaultPreferencesDialog)target;
            if (dialog != null)
            {
                // Example: execMode 2 becomes (short)2 before VeeConstants converts it. In an
                // unchecked context 65538 also becomes 2, because only the low 16 bits survive the
                // cast.
                dialog.ExecMode = VeeConstants.ConvertShortToExecutionMode((short)execMode);
            }
        }
    }

    /// <summary>
    /// Reverse of SetExecMode: the dialog's mode is converted to a short by VeeConstants and
    /// widened to int on return.
    /// </summary>
    internal unsafe static int GetExecModeAsInt(void* controlPtr)
    {
        DefaultPreferencesDialog dialog = null;
        object target = null;
        dialog = null;

        GCHandle h = (GCHandle)(IntPtr)controlPtr;
        target = h.Target;
        if (target != null)
        {
            dialog = (DefaultPreferencesDialog)target;
            if (dialog != null)
            {
                return VeeConstants.ConvertExecutionModeToShort(dialog.ExecMode);
            }
        }

        // -1 is the fallback used when the handle has no target.
        return -1;
    }

    /// <summary>
    /// The flag is marshalled as a single byte (U1), matching a native one-byte bool rather than
    /// the four-byte Win32 BOOL that is the default for bool.
    /// </summary>
    internal unsafe static void SetAutoRouteLining(void* controlPtr,
        [MarshalAs(UnmanagedType.U1)] bool isChecked)
    {
        DefaultPreferencesDialog dialog = null;
        object target = null;
        dialog = null;
        GCHandle h = (GCHandle)(IntPtr)controlPtr;
        target = h.Target;
        if (target != null)
        {
            dialog = (DefaultPreferencesDialog)target;
            if (dialog != null)
            {
                // Assigns the dialog property directly; nothing is written anywhere else by this
                // helper.
                dialog.AutoRouteLining = isChecked;
            }
        }
    }

    /// <summary>
    /// The return value is likewise marshalled as a one-byte bool, so both directions of this flag
    /// use the same size.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool GetAutoRouteLining(void* controlPtr)
    {
        DefaultPreferencesDialog dialog = null;
        object target = null;
        dialog = null;

        GCHandle h = (GCHandle)(IntPtr)controlPtr;
        target = h.Target;
        if (target != null)
        {
            dialog = (DefaultPreferencesDialog)target;
            if (dialog != null)
            {
                return dialog.AutoRouteLining;
            }
        }

        // false doubles as the fallback when no dialog is reachable, so a false result does not
        // prove the option is off.
        return false;
    }

    /// <summary>
    /// Same handle-to-dialog path as the other setters; only the CodeCompletion property is
    /// assigned.
    /// </summary>
    internal unsafe static void SetCodeCompletion(void* controlPtr,
        [MarshalAs(UnmanagedType.U1)] bool isChecked)
    {
        DefaultPreferencesDialog dialog = null;
        object target = null;
        dialog = null;
        GCHandle h = (GCHandle)(IntPtr)controlPtr;
        target = h.Target;
        if (target != null)
        {
            dialog = (DefaultPreferencesDialog)target;
            if (dialog != null)
            {
                dialog.CodeCompletion = isChecked;
            }
        }
    }

    /// <summary>
    /// Reads CodeCompletion back through the same path; the one-byte return marshalling matches the
    /// setter's parameter.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool GetCodeCompletion(void* controlPtr)
    {
        DefaultPreferencesDialog dialog = null;
        object target = null;
        dialog = null;

        GCHandle h = (GCHandle)(IntPtr)controlPtr;
        target = h.Target;
        if (target != null)
        {
            dialog = (DefaultPreferencesDialog)target;
            if (dialog != null)
            {
                return dialog.CodeCompletion;
            }
        }

        // Same ambiguous false fallback as the other bool getters.
        return false;
    }

    /// <summary>
    /// This helper assigns only CodeCompletionBIF; the general CodeCompletion flag has its own
    /// setter above.
    /// </summary>
    internal unsafe static void SetCodeCompletionBIF(void* controlPtr,
        [MarshalAs(UnmanagedType.U1)] bool isChecked)
    {
        DefaultPreferencesDialog dialog = null;
        object target = null;
        dialog = null;
        GCHandle h = (GCHandle)(IntPtr)controlPtr;
        target = h.Target;
        if (target != null)
        {
            dialog = (DefaultPreferencesDialog)target;
            if (dialog != null)
            {
                dialog.CodeCompletionBIF = isChecked;
            }
        }
    }

    /// <summary>
    /// Returns CodeCompletionBIF, or false when the handle has no target.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool GetCodeCompletionBIF(void* controlPtr)
    {
        DefaultPreferencesDialog dialog = null;
        object target = null;
        dialog = null;

        GCHandle h = (GCHandle)(IntPtr)controlPtr;
        target = h.Target;
        if (target != null)
        {
            dialog = (DefaultPreferencesDialog)target;
            if (dialog != null)
            {
                return dialog.CodeCompletionBIF;
            }
        }

        return false;
    }


    /// <summary>
    /// This helper assigns only CodeCompletionCOM, kept separate from the general and BIF
    /// completion flags.
    /// </summary>
    internal unsafe static void SetCodeCompletionCOM(void* controlPtr,
        [MarshalAs(UnmanagedType.U1)] bool isChecked)
    {
        DefaultPreferencesDialog dialog = null;
        object target = null;
        dialog = null;
        GCHandle h = (GCHandle)(IntPtr)controlPtr;
        target = h.Target;
        if (target != null)
        {
            dialog = (DefaultPreferencesDialog)target;
            if (dialog != null)
            {
                dialog.CodeCompletionCOM = isChecked;
            }
        }

    }

    /// <summary>
    /// Returns CodeCompletionCOM, or false when no dialog is reachable.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool GetCodeCompletionCOM(void* controlPtr)
    {
        DefaultPreferencesDialog dialog = null;
        object target = null;
        dialog = null;

        GCHandle h = (GCHandle)(IntPtr)controlPtr;
        target = h.Target;
        if (target != null)
        {
            dialog = (DefaultPreferencesDialog)target;
            if (dialog != null)
            {
                return dialog.CodeCompletionCOM;
            }
        }

        return false;
    }

    /// <summary>
    /// Writes CompilerWarning with the same one-byte bool marshalling as the other checkbox
    /// setters.
    /// </summary>
    internal unsafe static void SetCompilerWarning(void* controlPtr,
        [MarshalAs(UnmanagedType.U1)] bool isChecked)
    {
        DefaultPreferencesDialog dialog = null;
        object target = null;
        dialog = null;
        GCHandle h = (GCHandle)(IntPtr)controlPtr;
        target = h.Target;
        if (target != null)
        {
            dialog = (DefaultPreferencesDialog)target;
            if (dialog != null)
            {
                dialog.CompilerWarning = isChecked;
            }
        }
    }

    /// <summary>
    /// Returns CompilerWarning, or false when the handle has no target.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool GetCompilerWarning(void* controlPtr)
    {
        DefaultPreferencesDialog dialog = null;
        object target = null;
        dialog = null;

        GCHandle h = (GCHandle)(IntPtr)controlPtr;
        target = h.Target;
        if (target != null)
        {
            dialog = (DefaultPreferencesDialog)target;
            if (dialog != null)
            {
                return dialog.CompilerWarning;
            }
        }

        return false;
    }

    /// <summary>
    /// Writes MatchBracket; like every setter here, it has no return value to report a missing
    /// dialog.
    /// </summary>
    internal unsafe static void SetMatchBracket(void* controlPtr,
        [MarshalAs(UnmanagedType.U1)] bool isChecked)
    {
        DefaultPreferencesDialog dialog = null;
        object target = null;
        dialog = null;
        GCHandle h = (GCHandle)(IntPtr)controlPtr;
        target = h.Target;
        if (target != null)
        {
            dialog = (DefaultPreferencesDialog)target;
            if (dialog != null)
            {
                dialog.MatchBracket = isChecked;
            }
        }
    }


    /// <summary>
    /// Returns MatchBracket, or false when no dialog is reachable.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool GetMatchBracket(void* controlPtr)
    {
        DefaultPreferencesDialog dialog = null;
        object target = null;
        dialog = null;

        GCHandle h = (GCHandle)(IntPtr)controlPtr;
        target = h.Target;
        if (target != null)
        {
            dialog = (DefaultPreferencesDialog)target;
            if (dialog != null)
            {
                return dialog.MatchBracket;
            }
        }

        return false;
    }

    /// <summary>
    /// spacing is assigned without a range check, so any limits on it lie in the dialog's
    /// AlignmentSpacing property.
    /// </summary>
    internal unsafe static void SetAlignmentSpacing(void* controlPtr, int spacing)
    {
        DefaultPreferencesDialog dialog = null;
        object target = null;
        dialog = null;
        GCHandle h = (GCHandle)(IntPtr)controlPtr;
        target = h.Target;
        if (target != null)
        {
            dialog = (DefaultPreferencesDialog)target;
            if (dialog != null)
            {
                dialog.AlignmentSpacing = spacing;
            }
        }
    }


    /// <summary>
    /// Returns AlignmentSpacing as an int through the same handle path.
    /// </summary>
    internal unsafe static int GetAlignmentSpacing(void* controlPtr)
    {
        DefaultPreferencesDialog dialog = null;
        object target = null;
        dialog = null;

        GCHandle h = (GCHandle)(IntPtr)controlPtr;
        target = h.Target;
        if (target != null)
        {
            dialog = (DefaultPreferencesDialog)target;
            if (dialog != null)
            {
                return dialog.AlignmentSpacing;
            }
        }

        // Unlike the exec-mode and dataflow getters, the fallback here is 0 rather than -1, so a
        // zero result may mean either zero spacing or an unreachable dialog.
        return 0;
    }

    /// <summary>
    /// Writes BinaryRuntime as a one-byte marshalled flag.
    /// </summary>
    internal unsafe static void SetBinaryRuntime(void* controlPtr,
       [MarshalAs(UnmanagedType.U1)] bool isChecked)
    {
        DefaultPreferencesDialog dialog = null;
        object target = null;
        dialog = null;
        GCHandle h = (GCHandle)(IntPtr)controlPtr;
        target = h.Target;
        if (target != null)
        {
            dialog = (DefaultPreferencesDialog)target;
            if (dialog != null)
            {
                dialog.BinaryRuntime = isChecked;
            }
        }
    }

    /// <summary>
    /// Returns BinaryRuntime, or false when the handle has no target.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool GetBinaryRuntime(void* controlPtr)
    {
        DefaultPreferencesDialog dialog = null;
        object target = null;
        dialog = null;

        GCHandle h = (GCHandle)(IntPtr)controlPtr;
        target = h.Target;
        if (target != null)
        {
            dialog = (DefaultPreferencesDialog)target;
            if (dialog != null)
            {
                return dialog.BinaryRuntime;
            }
        }

        return false;
    }

    /// <summary>
    /// Writes ShowDescriptionIndicator; no other dialog member is touched.
    /// </summary>
    internal unsafe static void SetShowDescriptionIndicator(void* controlPtr,
        [MarshalAs(UnmanagedType.U1)] bool isChecked)
    {
        DefaultPreferencesDialog dialog = null;
        object target = null;
        dialog = null;
        GCHandle h = (GCHandle)(IntPtr)controlPtr;
        target = h.Target;
        if (target != null)
        {
            dialog = (DefaultPreferencesDialog)target;
            if (dialog != null)
            {
                dialog.ShowDescriptionIndicator = isChecked;
            }
        }

    }

    /// <summary>
    /// Returns ShowDescriptionIndicator, or false when no dialog is reachable.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool GetShowDescriptionIndicator(void* controlPtr)
    {
        DefaultPreferencesDialog dialog = null;
        object target = null;
        dialog = null;

        GCHandle h = (GCHandle)(IntPtr)controlPtr;
        target = h.Target;
        if (target != null)
        {
            dialog = (DefaultPreferencesDialog)target;
            if (dialog != null)
            {
                return dialog.ShowDescriptionIndicator;
            }
        }

        return false;
    }

    /// <summary>
    /// Writes SupportLegacyIO through the standard handle-to-dialog path.
    /// </summary>
    internal unsafe static void SetSupportLegacyIO(void* controlPtr,
        [MarshalAs(UnmanagedType.U1)] bool isChecked)
    {
        DefaultPreferencesDialog dialog = null;
        object target = null;
        dialog = null;
        GCHandle h = (GCHandle)(IntPtr)controlPtr;
        target = h.Target;
        if (target != null)
        {
            dialog = (DefaultPreferencesDialog)target;
            if (dialog != null)
            {
                dialog.SupportLegacyIO = isChecked;
            }
        }
    }

    /// <summary>
    /// Returns SupportLegacyIO, or false when the handle has no target.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool GetSupportLegacyIO(void* controlPtr)
    {
        DefaultPreferencesDialog dialog = null;
        object target = null;
        dialog = null;

        GCHandle h = (GCHandle)(IntPtr)controlPtr;
        target = h.Target;
        if (target != null)
        {
            dialog = (DefaultPreferencesDialog)target;
            if (dialog != null)
            {
                return dialog.SupportLegacyIO;
            }
        }

        return false;
    }

    /// <summary>
    /// value goes to DataflowRate unchanged; no range is enforced at this layer.
    /// </summary>
    internal unsafe static void SetDataflowRate(void* controlPtr, int value)
    {
        DefaultPreferencesDialog dialog = null;
        object target = null;
        dialog = null;
        GCHandle h = (GCHandle)(IntPtr)controlPtr;
        target = h.Target;
        if (target != null)
        {
            dialog = (DefaultPreferencesDialog)target;
            if (dialog != null)
            {
                dialog.DataflowRate = value;
            }
        }

    }

    /// <summary>
    /// Returns DataflowRate through the same handle path as the setter.
    /// </summary>
    internal unsafe static int GetDataflowRate(void* controlPtr)
    {
        DefaultPreferencesDialog dialog = null;
        object target = null;
        dialog = null;

        GCHandle h = (GCHandle)(IntPtr)controlPtr;
        target = h.Target;
        if (target != null)
        {
            dialog = (DefaultPreferencesDialog)target;
            if (dialog != null)
            {
                return dialog.DataflowRate;
            }
        }

        // -1 is the fallback, the same sentinel GetExecModeAsInt uses.
        return -1;
    }


    /// <summary>
    /// Writes DebugFeatures as a one-byte marshalled flag.
    /// </summary>
    internal unsafe static void SetDebugFeatures(void* controlPtr,
        [MarshalAs(UnmanagedType.U1)] bool isChecked)
    {
        DefaultPreferencesDialog dialog = null;
        object target = null;
        dialog = null;
        GCHandle h = (GCHandle)(IntPtr)controlPtr;
        target = h.Target;
        if (target != null)
        {
            dialog = (DefaultPreferencesDialog)target;
            if (dialog != null)
            {
                dialog.DebugFeatures = isChecked;
            }
        }
    }

    /// <summary>
    /// Returns DebugFeatures, or false when no dialog is reachable.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool GetDebugFeatures(void* controlPtr)
    {
        DefaultPreferencesDialog dialog = null;
        object target = null;
        dialog = null;

        GCHandle h = (GCHandle)(IntPtr)controlPtr;
        target = h.Target;
        if (target != null)
        {
            dialog = (DefaultPreferencesDialog)target;
            if (dialog != null)
            {
                return dialog.DebugFeatures;
            }
        }

        return false;
    }

    /// <summary>
    /// Writes CheckInstrumentAddress through the standard handle-to-dialog path.
    /// </summary>
    internal unsafe static void SetCheckInstrumentAddress(void* controlPtr,
        [MarshalAs(UnmanagedType.U1)] bool isChecked)
    {
        DefaultPreferencesDialog dialog = null;
        object target = null;
        dialog = null;
        GCHandle h = (GCHandle)(IntPtr)controlPtr;
        target = h.Target;
        if (target != null)
        {
            dialog = (DefaultPreferencesDialog)target;
            if (dialog != null)
            {
                dialog.CheckInstrumentAddress = isChecked;
            }
        }
    }


    /// <summary>
    /// Returns CheckInstrumentAddress, or false when the handle has no target.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool GetCheckInstrumentAddress(void* controlPtr)
    {
        DefaultPreferencesDialog dialog = null;
        object target = null;
        dialog = null;

        GCHandle h = (GCHandle)(IntPtr)controlPtr;
        target = h.Target;
        if (target != null)
        {
            dialog = (DefaultPreferencesDialog)target;
            if (dialog != null)
            {
                return dialog.CheckInstrumentAddress;
            }
        }

        return false;
    }

    /// <summary>
    /// Writes DeleteVarAtPrerun; as with the other flags, the byte from the caller maps directly to
    /// the property.
    /// </summary>
    internal unsafe static void SetDeleteVarAtPrerun(void* controlPtr,
      [MarshalAs(UnmanagedType.U1)] bool isChecked)
    {
        DefaultPreferencesDialog dialog = null;
        object target = null;
        dialog = null;
        GCHandle h = (GCHandle)(IntPtr)controlPtr;
        target = h.Target;
        if (target != null)
        {
            dialog = (DefaultPreferencesDialog)target;
            if (dialog != null)
            {
                dialog.DeleteVarAtPrerun = isChecked;
            }
        }
    }

    /// <summary>
    /// Returns DeleteVarAtPrerun, or false when no dialog is reachable.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool GetDeleteVarAtPrerun(void* controlPtr)
    {
        DefaultPreferencesDialog dialog = null;
        object target = null;
        dialog = null;

        GCHandle h = (GCHandle)(IntPtr)controlPtr;
        target = h.Target;
        if (target != null)
        {
            dialog = (DefaultPreferencesDialog)target;
            if (dialog != null)
            {
                return dialog.DeleteVarAtPrerun;
            }
        }

        return false;
    }

    /// <summary>
    /// The helper's name ends in State while the property it writes does not; both refer to
    /// DisableVeeRuntimeCautionMessageBox.
    /// </summary>
    internal unsafe static void SetDisableVeeRuntimeCautionMessageBoxState(void* controlPtr,
          [MarshalAs(UnmanagedType.U1)] bool isChecked)
    {
        DefaultPreferencesDialog dialog = null;
        object target = null;
        dialog = null;
        GCHandle h = (GCHandle)(IntPtr)controlPtr;
        target = h.Target;
        if (target != null)
        {
            dialog = (DefaultPreferencesDialog)target;
            if (dialog != null)
            {
                dialog.DisableVeeRuntimeCautionMessageBox = isChecked;
            }
        }
    }

    /// <summary>
    /// Returns DisableVeeRuntimeCautionMessageBox, or false when the handle has no target.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool GetDisableVeeRuntimeCautionMessageBoxState(void* controlPtr)
    {
        DefaultPreferencesDialog dialog = null;
        object target = null;
        dialog = null;

        GCHandle h = (GCHandle)(IntPtr)controlPtr;
        target = h.Target;
        if (target != null)
        {
            dialog = (DefaultPreferencesDialog)target;
            if (dialog != null)
            {
                return dialog.DisableVeeRuntimeCautionMessageBox;
            }
        }

        return false;
    }

    #endregion

    #region printing

    /// <summary>
    /// text must point to a null-terminated 8-bit string. new string(sbyte*) decodes it with the
    /// system's default ANSI code page into a new managed string, so the native buffer is not
    /// referenced after this call returns.
    /// </summary>
    internal unsafe static void SetPrintingScreenElement(void* controlPtr,
        sbyte* text, int index, int selectedIndex)
    {
        DefaultPreferencesDialog dialog = null;
        object target = null;
        dialog = null;
        GCHandle h = (GCHandle)(IntPtr)controlPtr;
        target = h.Target;
        if (target != null)
        {
            dialog = (DefaultPreferencesDialog)target;
            if (dialog != null)
            {
                // index and selectedIndex are passed through without bounds checks; the dialog's
                // SetPrintingScreenElement decides what out-of-range values do.
                dialog.SetPrintingScreenElement(new string(text), index, selectedIndex);
            }
        }
    }

    /// <summary>
    /// Grayscale counterpart of SetPrintingScreenElement; it takes a single index and no selection
    /// index.
    /// </summary>
    internal unsafe static void SetPrintingGrayscaleElement(void* controlPtr,
       sbyte* text, int index)
    {
        DefaultPreferencesDialog dialog = null;
        object target = null;
        dialog = null;
        GCHandle h = (GCHandle)(IntPtr)controlPtr;
        target = h.Target;
        if (target != null)
        {
            dialog = (DefaultPreferencesDialog)target;
            if (dialog != null)
            {
                // text is decoded the same way as in SetPrintingScreenElement before it is handed
                // to the dialog.
                dialog.SetPrintingGrayscaleElement(new string(text), index);
            }
        }

    }

    /// <summary>
    /// Selection is made by the element's text rather than by index, with the text decoded from the
    /// same null-terminated 8-bit form.
    /// </summary>
    internal unsafe static void SelectPrintingScreenElement(void* controlPtr,
       sbyte* text)
    {
        DefaultPreferencesDialog dialog = null;
        object target = null;
        dialog = null;
        GCHandle h = (GCHandle)(IntPtr)controlPtr;
        target = h.Target;
        if (target != null)
        {
            dialog = (DefaultPreferencesDialog)target;
            if (dialog != null)
            {
                dialog.SelectPrintingScreenElement(new string(text));
            }
        }
    }

    /// <summary>
    /// Takes only the handle and triggers the dialog's ApplyChangedPrintingElement; this helper
    /// passes no element data of its own.
    /// </summary>
    internal unsafe static void ApplyChangedPrintingElement(void* controlPtr)
    {
        DefaultPreferencesDialog dialog = null;
        object target = null;
        dialog = null;
        GCHandle h = (GCHandle)(IntPtr)controlPtr;
        target = h.Target;
        if (target != null)
        {
            dialog = (DefaultPreferencesDialog)target;
            if (dialog != null)
            {
                dialog.ApplyChangedPrintingElement();
            }
        }
    }

    /// <summary>
    /// Returns the dialog's CurrentIndex; the name differs from the property it reads.
    /// </summary>
    internal unsafe static int PrintingPageCurrentIndex(void* controlPtr)
    {
        DefaultPreferencesDialog dialog = null;
        object target = null;
        dialog = null;

        GCHandle h = (GCHandle)(IntPtr)controlPtr;
        target = h.Target;
        if (target != null)
        {
            dialog = (DefaultPreferencesDialog)target;
            if (dialog != null)
            {
                return dialog.CurrentIndex;
            }
        }

        // -1 is returned when the handle has no target, matching the other int fallbacks.
        return -1;
    }

    /// <summary>
    /// The int is assigned to Grayscale unchanged; there is no getter for it in this group.
    /// </summary>
    internal unsafe static void SetPrintingGrayscale(void* controlPtr, int value)
    {
        DefaultPreferencesDialog dialog = null;
        object target = null;
        dialog = null;
        GCHandle h = (GCHandle)(IntPtr)controlPtr;
        target = h.Target;
        if (target != null)
        {
            dialog = (DefaultPreferencesDialog)target;
            if (dialog != null)
            {
                dialog.Grayscale = value;
            }
        }
    }

    /// <summary>
    /// The magnification arrives as a float while the getter returns a double. If the dialog stores
    /// it unchanged, setting 1.1f reads back as about 1.100000023841858, because float precision is
    /// lost on the way in.
    /// </summary>
    internal unsafe static void SetPrintingPageMagnification(void* controlPtr, float value)
    {
        DefaultPreferencesDialog dialog = null;
        object target = null;
        dialog = null;
        GCHandle h = (GCHandle)(IntPtr)controlPtr;
        target = h.Target;
        if (target != null)
        {
            dialog = (DefaultPreferencesDialog)target;
            if (dialog != null)
            {
                dialog.Magnification = value;
            }
        }
    }

    /// <summary>
    /// Returns Magnification as a double through the same handle path.
    /// </summary>
    internal unsafe static double GetPrintingPageMagnification(void* controlPtr)
    {
        DefaultPreferencesDialog dialog = null;
        object target = null;
        dialog = null;

        GCHandle h = (GCHandle)(IntPtr)controlPtr;
        target = h.Target;
        if (target != null)
        {
            dialog = (DefaultPreferencesDialog)target;
            if (dialog != null)
            {
                return dialog.Magnification;
            }
        }

        // -1.0 is the fallback when no dialog is reachable, so a negative result means the read
        // did not happen.
        return -1.0;
    }

    /// <summary>
    /// PrintHeaderIndex is a bool property despite its name; this helper writes it from a checkbox
    /// state.
    /// </summary>
    internal unsafe static void SetPrintHeaderIndex(void* controlPtr,
       [MarshalAs(UnmanagedType.U1)] bool isChecked)
    {
        DefaultPreferencesDialog dialog = null;
        object target = null;
        dialog = null;
        GCHandle h = (GCHandle)(IntPtr)controlPtr;
        target = h.Target;
        if (target != null)
        {
            dialog = (DefaultPreferencesDialog)target;
            if (dialog != null)
            {
                dialog.PrintHeaderIndex = isChecked;
            }
        }
    }

    /// <summary>
    /// Returns PrintHeaderIndex as a one-byte marshalled bool.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool GetPrintHeaderIndex(void* controlPtr)
    {
        DefaultPreferencesDialog dialog = null;
        object target = null;
        dialog = null;

        GCHandle h = (GCHandle)(IntPtr)controlPtr;
        target = h.Target;
        if (target != null)
        {
            dialog = (DefaultPreferencesDialog)target;
            if (dialog != null)
            {
                return dialog.PrintHeaderIndex;
            }
        }

        // As with the other bool getters, false is also what an unreachable dialog yields.
        return false;
    }

    #endregion
}
