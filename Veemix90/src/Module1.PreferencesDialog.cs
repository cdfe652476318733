/*
 * Lets native code read and change the settings held by a DefaultPreferencesDialog, given only an
 * opaque pointer to it. Every function turns that pointer back into a GCHandle, reads its Target,
 * casts it to DefaultPreferencesDialog and then forwards a single property get or set, or a single
 * method call. Native strings arrive as sbyte* and become managed strings through the
 * String(sbyte*) constructor. Strings going out are copied into a buffer the caller supplies, and
 * the function returns the managed length. No state lives here, so each call reads or writes the
 * dialog directly, and the handle must stay allocated for as long as native code calls in.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Agilent.Vee.ObjectModel;
using Agilent.Vee.Ide.Dialogs;


internal partial class Module1
{
    #region DefaultPreferences GetPost commands

    /// <summary>
    /// Sets the print-program-explorer flag on the dialog. Every function below uses the same
    /// steps: decode the handle, check the target, cast it, then forward. When the target is null,
    /// a setter does nothing, a bool getter returns false and an int getter returns -1 or 0.
    /// </summary>
    internal unsafe static void SetPrintProgramExplorer(void* controlPtr, [MarshalAs(UnmanagedType.U1)] bool isChecked) {
        DefaultPreferencesDialog dlg;
        Object obj = null;
        dlg = null;
        // The explicit IntPtr-to-GCHandle conversion works like GCHandle.FromIntPtr, so a zero
        // controlPtr throws InvalidOperationException here instead of reaching the quiet default
        // path further down.
        GCHandle gch = (GCHandle)(IntPtr)controlPtr;
        // Target can be null, for example for a weak handle whose object has been collected. This
        // is the only case that leads to the default result instead of an exception.
        obj = gch.Target;
        if (obj != null) {
            // A target of any other type throws InvalidCastException here, so once this cast
            // succeeds the dialog reference is non-null.
            dlg = (DefaultPreferencesDialog)obj;
            if (dlg != null) {
                dlg.PrintProgramExplorer = isChecked;
            }
        }
    }
    /// <summary>
    /// UnmanagedType.U1 marshals the result as a single byte, matching a one-byte native bool
    /// rather than a four-byte Win32 BOOL; the bool parameters of the setters are marked the same
    /// way.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool GetPrintProgramExplorer(void* controlPtr) {
        DefaultPreferencesDialog dlg;
        Object obj = null;
        dlg = null;
        GCHandle gch = (GCHandle)(IntPtr)controlPtr;
        obj = gch.Target;
        if (obj != null) {
            dlg = (DefaultPreferencesDialog)obj;
            if (dlg != null) {
                return dlg.PrintProgramExplorer;
            }
        }
        // With no dialog this returns false, which the native caller cannot tell apart from an
        // unchecked option.
        return false;
    }
    /// <summary>
    /// Writes the print-cover flag; a null target leaves the dialog untouched.
    /// </summary>
    internal unsafe static void SetPrintCover(void* controlPtr, [MarshalAs(UnmanagedType.U1)] bool isChecked) {
        DefaultPreferencesDialog dlg;
        Object obj = null;
        dlg = null;
        GCHandle gch = (GCHandle)(IntPtr)controlPtr;
        obj = gch.Target;
        if (obj != null) {
            dlg = (DefaultPreferencesDialog)obj;
            if (dlg != null) {
                dlg.PrintCover = isChecked;
            }
        }
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool GetPrintCover(void* controlPtr) {
        DefaultPreferencesDialog dlg;
        Object obj = null;
        dlg = null;
        GCHandle gch = (GCHandle)(IntPtr)controlPtr;
        obj = gch.Target;
        if (obj != null) {
            dlg = (DefaultPreferencesDialog)obj;
            if (dlg != null) {
                return dlg.PrintCover;
            }
        }
        return false;
    }
    /// <summary>
    /// Writes the print-I/O-configuration flag. As with the other setters, nothing is checked
    /// beyond the handle.
    /// </summary>
    internal unsafe static void SetPrintIOConfig(void* controlPtr, [MarshalAs(UnmanagedType.U1)] bool isChecked) {
        DefaultPreferencesDialog dlg;
        Object obj = null;
        dlg = null;
        GCHandle gch = (GCHandle)(IntPtr)controlPtr;
        obj = gch.Target;
        if (obj != null) {
            dlg = (DefaultPreferencesDialog)obj;
            if (dlg != null) {
                dlg.PrintIOConfig = isChecked;
            }
        }
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool GetPrintIOConfig(void* controlPtr) {
        DefaultPreferencesDialog dlg;
        Object obj = null;
        dlg = null;
        GCHandle gch = (GCHandle)(IntPtr)controlPtr;
        obj = gch.Target;
        if (obj != null) {
            dlg = (DefaultPreferencesDialog)obj;
            if (dlg != null) {
                return dlg.PrintIOConfig;
            }
        }
        return false;
    }
    /// <summary>
    /// Adds one entry to the dialog's color list. The two strings are converted from native text,
    /// and the six ints (index, defIndex, selIndex, r, g, b) go through unchanged with no range
    /// check.
    /// </summary>
    internal unsafe static void AddColorsScreenElement(void* controlPtr, sbyte* text, int index, sbyte* colorName, int defIndex, int selIndex, int r, int g, int b) {
        DefaultPreferencesDialog dlg;
        Object obj = null;
        dlg = null;
        GCHandle gch = (GCHandle)(IntPtr)controlPtr;
        obj = gch.Target;
        if (obj != null) {
            dlg = (DefaultPreferencesDialog)obj;
            if (dlg != null) {
                // String(sbyte*) reads bytes up to the first zero in the system ANSI code page,
                // and it gives an empty string for a null pointer, so a null text never reaches
                // the dialog as null.
                dlg.AddColorsScreenElement(new String(text), index, new String(colorName), defIndex, selIndex, r, g, b);
            }
        }
    }
    /// <summary>
    /// Turns color coding on or off in the dialog.
    /// </summary>
    internal unsafe static void SetEnableColorCoding(void* controlPtr, [MarshalAs(UnmanagedType.U1)] bool isChecked) {
        DefaultPreferencesDialog dlg;
        Object obj = null;
        dlg = null;
        GCHandle gch = (GCHandle)(IntPtr)controlPtr;
        obj = gch.Target;
        if (obj != null) {
            dlg = (DefaultPreferencesDialog)obj;
            if (dlg != null) {
                dlg.EnableColorCoding = isChecked;
            }
        }
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool GetEnableColorCoding(void* controlPtr) {
        DefaultPreferencesDialog dlg;
        Object obj = null;
        dlg = null;
        GCHandle gch = (GCHandle)(IntPtr)controlPtr;
        obj = gch.Target;
        if (obj != null) {
            dlg = (DefaultPreferencesDialog)obj;
            if (dlg != null) {
                return dlg.EnableColorCoding;
            }
        }
        return false;
    }
    /// <summary>
    /// Converts the native color string and passes it to the dialog's AppendColorString.
    /// </summary>
    internal unsafe static void AppendColorString(void* controlPtr, sbyte* colorString) {
        DefaultPreferencesDialog dlg;
        Object obj = null;
        dlg = null;
        GCHandle gch = (GCHandle)(IntPtr)controlPtr;
        obj = gch.Target;
        if (obj != null) {
            dlg = (DefaultPreferencesDialog)obj;
            if (dlg != null) {
                dlg.AppendColorString(new String(colorString));
            }
        }
    }
    /// <summary>
    /// The parameter is named colorString, but it carries the text given to the dialog's
    /// AppendFontString.
    /// </summary>
    internal unsafe static void AppendFontString(void* controlPtr, sbyte* colorString) {
        DefaultPreferencesDialog dlg;
        Object obj = null;
        dlg = null;
        GCHandle gch = (GCHandle)(IntPtr)controlPtr;
        obj = gch.Target;
        if (obj != null) {
            dlg = (DefaultPreferencesDialog)obj;
            if (dlg != null) {
                dlg.AppendFontString(new String(colorString));
            }
        }
    }
    /// <summary>
    /// Takes no arguments. Whatever it applies comes from the state already held inside the dialog.
    /// </summary>
    internal unsafe static void ApplyChangedColorElement(void* controlPtr) {
        DefaultPreferencesDialog dlg;
        Object obj = null;
        dlg = null;
        GCHandle gch = (GCHandle)(IntPtr)controlPtr;
        obj = gch.Target;
        if (obj != null) {
            dlg = (DefaultPreferencesDialog)obj;
            if (dlg != null) {
                dlg.ApplyChangedColorElement();
            }
        }
    }
    internal unsafe static void ApplyChangedFontElement(void* controlPtr) {
        DefaultPreferencesDialog dlg;
        Object obj = null;
        dlg = null;
        GCHandle gch = (GCHandle)(IntPtr)controlPtr;
        obj = gch.Target;
        if (obj != null) {
            dlg = (DefaultPreferencesDialog)obj;
            if (dlg != null) {
                dlg.ApplyChangedFontElement();
            }
        }
    }
    /// <summary>
    /// The flag order here is isBold and then isItalic, so a native caller must pass them in that
    /// order.
    /// </summary>
    internal unsafe static void AddFontsScreenElement(void* controlPtr, sbyte* text, int index, sbyte* fontName, int fontSize, [MarshalAs(UnmanagedType.U1)] bool isBold, [MarshalAs(UnmanagedType.U1)] bool isItalic) {
        DefaultPreferencesDialog dlg;
        Object obj = null;
        dlg = null;
        GCHandle gch = (GCHandle)(IntPtr)controlPtr;
        obj = gch.Target;
        if (obj != null) {
            dlg = (DefaultPreferencesDialog)obj;
            if (dlg != null) {
                dlg.AddFontsScreenElement(new String(text), index, new String(fontName), fontSize, isBold, isItalic);
            }
        }
    }
    /// <summary>
    /// Returns the dialog's current font display item, or -1 when the handle's target is null.
    /// </summary>
    internal unsafe static int CurrentFontDisplayItem(void* controlPtr) {
        DefaultPreferencesDialog dlg;
        Object obj = null;
        dlg = null;
        GCHandle gch = (GCHandle)(IntPtr)controlPtr;
        obj = gch.Target;
        if (obj != null) {
            dlg = (DefaultPreferencesDialog)obj;
            if (dlg != null) {
                return dlg.CurrentFontDisplayItem;
            }
        }
        return -1;
    }
    /// <summary>
    /// Unlike AddFontsScreenElement, the flags here come as canItalic, canBold, canRegular, and
    /// then charSet. A native caller that swaps them would set the wrong flags without any error.
    /// </summary>
    internal unsafe static void AddFontsType(void* controlPtr, sbyte* text, int index, [MarshalAs(UnmanagedType.U1)] bool canItalic, [MarshalAs(UnmanagedType.U1)] bool canBold, [MarshalAs(UnmanagedType.U1)] bool canRegular, int charSet) {
        DefaultPreferencesDialog dlg;
        Object obj = null;
        dlg = null;
        GCHandle gch = (GCHandle)(IntPtr)controlPtr;
        obj = gch.Target;
        if (obj != null) {
            dlg = (DefaultPreferencesDialog)obj;
            if (dlg != null) {
                dlg.AddFontsType(new String(text), index, canItalic, canBold, canRegular, charSet);
            }
        }
    }
    /// <summary>
    /// Both the name and the size are handed to a single SetFontType call, so they are always
    /// applied together.
    /// </summary>
    internal unsafe static void SetFontType(void* controlPtr, sbyte* fontName, int fontSize) {
        DefaultPreferencesDialog dlg;
        Object obj = null;
        dlg = null;
        GCHandle gch = (GCHandle)(IntPtr)controlPtr;
        obj = gch.Target;
        if (obj != null) {
            dlg = (DefaultPreferencesDialog)obj;
            if (dlg != null) {
                dlg.SetFontType(new String(fontName), fontSize);
            }
        }
    }
    internal unsafe static void AddFontsSize(void* controlPtr, sbyte* text, int index) {
        DefaultPreferencesDialog dlg;
        Object obj = null;
        dlg = null;
        GCHandle gch = (GCHandle)(IntPtr)controlPtr;
        obj = gch.Target;
        if (obj != null) {
            dlg = (DefaultPreferencesDialog)obj;
            if (dlg != null) {
                dlg.AddFontsSize(new String(text), index);
            }
        }
    }
    /// <summary>
    /// The int is cast straight to the DefaultPreferenceUserControl.NumberFormat enum. C# does not
    /// check enum casts, so an int with no named member is stored as it is.
    /// </summary>
    internal unsafe static void SetNumberFormat(void* controlPtr, int numberFormat) {
        DefaultPreferencesDialog dlg;
        Object obj = null;
        dlg = null;
        GCHandle gch = (GCHandle)(IntPtr)controlPtr;
        obj = gch.Target;
        if (obj != null) {
            dlg = (DefaultPreferencesDialog)obj;
            if (dlg != null) {
                dlg.NumberFormat = (DefaultPreferenceUserControl.NumberFormat)numberFormat;
            }
        }
    }
    /// <summary>
    /// Returns the enum as its underlying int, so native code must use the same numbering as the
    /// managed enum. It returns -1 when there is no dialog.
    /// </summary>
    internal unsafe static int NumberFormat(void* controlPtr) {
        DefaultPreferencesDialog dlg;
        Object obj = null;
        dlg = null;
        GCHandle gch = (GCHandle)(IntPtr)controlPtr;
        obj = gch.Target;
        if (obj != null) {
            dlg = (DefaultPreferencesDialog)obj;
            if (dlg != null) {
                return (int)dlg.NumberFormat;
            }
        }
        return -1;
    }
    /// <summary>
    /// Same unchecked int-to-enum cast as SetNumberFormat, here into
    /// DefaultPreferenceUserControl.RealFormat.
    /// </summary>
    internal unsafe static void SetRealFormat(void* controlPtr, int realFormat) {
        DefaultPreferencesDialog dlg;
        Object obj = null;
        dlg = null;
        GCHandle gch = (GCHandle)(IntPtr)controlPtr;
        obj = gch.Target;
        if (obj != null) {
            dlg = (DefaultPreferencesDialog)obj;
            if (dlg != null) {
                dlg.RealFormat = (DefaultPreferenceUserControl.RealFormat)realFormat;
            }
        }
    }
    internal unsafe static int GetRealFormat(void* controlPtr) {
        DefaultPreferencesDialog dlg;
        Object obj = null;
        dlg = null;
        GCHandle gch = (GCHandle)(IntPtr)controlPtr;
        obj = gch.Target;
        if (obj != null) {
            dlg = (DefaultPreferencesDialog)obj;
            if (dlg != null) {
                return (int)dlg.RealFormat;
            }
        }
        return -1;
    }
    /// <summary>
    /// Passes the digit count through without any bounds check; the dialog property decides what it
    /// accepts.
    /// </summary>
    internal unsafe static void SetSignificantDigit(void* controlPtr, int sigDigits) {
        DefaultPreferencesDialog dlg;
        Object obj = null;
        dlg = null;
        GCHandle gch = (GCHandle)(IntPtr)controlPtr;
        obj = gch.Target;
        if (obj != null) {
            dlg = (DefaultPreferencesDialog)obj;
            if (dlg != null) {
                dlg.SignificantDigit = sigDigits;
            }
        }
    }
    internal unsafe static int GetSignificantDigit(void* controlPtr) {
        DefaultPreferencesDialog dlg;
        Object obj = null;
        dlg = null;
        GCHandle gch = (GCHandle)(IntPtr)controlPtr;
        obj = gch.Target;
        if (obj != null) {
            dlg = (DefaultPreferencesDialog)obj;
            if (dlg != null) {
                return dlg.SignificantDigit;
            }
        }
        return -1;
    }
    /// <summary>
    /// Writes the fraction-digit count, forwarded the same way as the significant-digit count.
    /// </summary>
    internal unsafe static void SetFractionDigit(void* controlPtr, int fracDigits) {
        DefaultPreferencesDialog dlg;
        Object obj = null;
        dlg = null;
        GCHandle gch = (GCHandle)(IntPtr)controlPtr;
        obj = gch.Target;
        if (obj != null) {
            dlg = (DefaultPreferencesDialog)obj;
            if (dlg != null) {
                dlg.FractionDigit = fracDigits;
            }
        }
    }
    /// <summary>
    /// The getter casts FractionDigit to int before returning, and returns -1 when the target is
    /// null.
    /// </summary>
    internal unsafe static int GetFractionDigit(void* controlPtr) {
        DefaultPreferencesDialog dlg;
        Object obj = null;
        dlg = null;
        GCHandle gch = (GCHandle)(IntPtr)controlPtr;
        obj = gch.Target;
        if (obj != null) {
            dlg = (DefaultPreferencesDialog)obj;
            if (dlg != null) {
                return (int)dlg.FractionDigit;
            }
        }
        return -1;
    }
    /// <summary>
    /// Casts the raw int to DefaultPreferenceUserControl.TriggerMode with no validation.
    /// </summary>
    internal unsafe static void SetTriggerMode(void* controlPtr, int triggerMode) {
        DefaultPreferencesDialog dlg;
        Object obj = null;
        dlg = null;
        GCHandle gch = (GCHandle)(IntPtr)controlPtr;
        obj = gch.Target;
        if (obj != null) {
            dlg = (DefaultPreferencesDialog)obj;
            if (dlg != null) {
                dlg.TriggerMode = (DefaultPreferenceUserControl.TriggerMode)triggerMode;
            }
        }
    }    
    internal unsafe static int GetTriggerMode(void* controlPtr) {
        DefaultPreferencesDialog dlg;
        Object obj = null;
        dlg = null;
        GCHandle gch = (GCHandle)(IntPtr)controlPtr;
        obj = gch.Target;
        if (obj != null) {
            dlg = (DefaultPreferencesDialog)obj;
            if (dlg != null) {
                return (int)dlg.TriggerMode;
            }
        }
        return -1;
    }    
    /// <summary>
    /// Sets the dialog's MatlabAvailable property from the native flag.
    /// </summary>
    internal unsafe static void SetMatlabAvailable(void* controlPtr, [MarshalAs(UnmanagedType.U1)] bool isChecked) {
        DefaultPreferencesDialog dlg;
        Object obj = null;
        dlg = null;
        GCHandle gch = (GCHandle)(IntPtr)controlPtr;
        obj = gch.Target;
        if (obj != null) {
            dlg = (DefaultPreferencesDialog)obj;
            if (dlg != null) {
                dlg.MatlabAvailable = isChecked;
            }
        }
    }
    /// <summary>
    /// Chooses whether the dialog uses an external MATLAB engine.
    /// </summary>
    internal unsafe static void SetUseExternalMatlabEngine(void* controlPtr, [MarshalAs(UnmanagedType.U1)] bool isChecked) {
        DefaultPreferencesDialog dlg;
        Object obj = null;
        dlg = null;
        GCHandle gch = (GCHandle)(IntPtr)controlPtr;
        obj = gch.Target;
        if (obj != null) {
            dlg = (DefaultPreferencesDialog)obj;
            if (dlg != null) {
                dlg.UseExternalMatlabEngine = isChecked;
            }
        }
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool GetUseExternalMatlabEngine(void* controlPtr) {
        DefaultPreferencesDialog dlg;
        Object obj = null;
        dlg = null;
        GCHandle gch = (GCHandle)(IntPtr)controlPtr;
        obj = gch.Target;
        if (obj != null) {
            dlg = (DefaultPreferencesDialog)obj;
            if (dlg != null) {
                return dlg.UseExternalMatlabEngine;
            }
        }
        return false;
    }
    /// <summary>
    /// Copies the engine location into the caller's buffer and returns the length of the managed
    /// string. Passing a null buffer returns the length without copying anything, so a caller can
    /// ask for the size before allocating. With no dialog, or a null location, it returns 0.
    /// </summary>
    internal unsafe static int GetMatlabEngineLocation(void* controlPtr, sbyte* path, int bufferLength) {
        string engineLocation;
        int length;
        DefaultPreferencesDialog dlg;
        Object obj = null;
        dlg = null;
        engineLocation = null;

        GCHandle gch = (GCHandle)(IntPtr)controlPtr;
        obj = gch.Target;
        length = 0;
        if (obj != null) {
            dlg = (DefaultPreferencesDialog)obj;
            if (dlg != null) {
                engineLocation = dlg.MatlabEngineLocation;

                if (engineLocation != null) {
                    // Length counts UTF-16 characters, not ANSI bytes. For a string that needs
                    // multi-byte characters in the ANSI code page, the number of bytes copied can
                    // differ from this value.
                    length = engineLocation.Length;
                }

                // The copy happens only when a buffer is given; the length is returned either way.
                if (path != null) {
                    MarshalAndCopyStringToAnsiBuffer(engineLocation, path, bufferLength);
                }

                return length;
            }
        }
        return length;
    }
    /// <summary>
    /// Works the same way as GetMatlabEngineLocation for the version string: the result is 0 for a
    /// null string or null target, and otherwise the managed character count.
    /// </summary>
    internal unsafe static int GetMatlabVersion(void* controlPtr, sbyte* version, int bufferLength) {
        string matlabVersion;
        int length;
        DefaultPreferencesDialog dlg;
        Object obj = null;
        dlg = null;
        matlabVersion = null;

        GCHandle gch = (GCHandle)(IntPtr)controlPtr;
        obj = gch.Target;
        length = 0;
        if (obj != null) {
            dlg = (DefaultPreferencesDialog)obj;
            if (dlg != null) {
                matlabVersion = dlg.MatlabVersion;

                if (matlabVersion != null) {
                    length = matlabVersion.Length;
                }

                if (version != null) {
                    MarshalAndCopyStringToAnsiBuffer(matlabVersion, version, bufferLength);
                }

                return length;
            }
        }
        return length;
    }
    /// <summary>
    /// Stores the index as it is; nothing here checks it against the installed versions added
    /// through AddInstalledMatlabVersion.
    /// </summary>
    internal unsafe static void SetSelectedMatlabEngine(void* controlPtr, int index) {
        DefaultPreferencesDialog dlg;
        Object obj = null;
        dlg = null;
        GCHandle gch = (GCHandle)(IntPtr)controlPtr;
        obj = gch.Target;
        if (obj != null) {
            dlg = (DefaultPreferencesDialog)obj;
            if (dlg != null) {
                dlg.SelectedMatlabEngine = index;
            }
        }
    }
    /// <summary>
    /// Both the display text and the install directory are converted from native ANSI strings
    /// before being added at the given index.
    /// </summary>
    internal unsafe static void AddInstalledMatlabVersion(void* controlPtr, sbyte* text, int index, sbyte* installDir) {
        DefaultPreferencesDialog dlg;
        Object obj = null;
        dlg = null;
        GCHandle gch = (GCHandle)(IntPtr)controlPtr;
        obj = gch.Target;
        if (obj != null) {
            dlg = (DefaultPreferencesDialog)obj;
            if (dlg != null) {
                dlg.AddInstalledMatlabVersion(new String(text), index, new String(installDir));
            }
        }
    }
    /// <summary>
    /// Maps onto the dialog property OnlyShowMatlabWarningInOutputWindow, whose name differs from
    /// this function's.
    /// </summary>
    internal unsafe static void SetMatlabWriteMessageToOutputWindowOnly(void* controlPtr, [MarshalAs(UnmanagedType.U1)] bool isChecked) {
        DefaultPreferencesDialog dlg;
        Object obj = null;
        dlg = null;
        GCHandle gch = (GCHandle)(IntPtr)controlPtr;
        obj = gch.Target;
        if (obj != null) {
            dlg = (DefaultPreferencesDialog)obj;
            if (dlg != null) {
                dlg.OnlyShowMatlabWarningInOutputWindow = isChecked;
            }
        }
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool GetMatlabWriteMessageToOutputWindowOnly(void* controlPtr) {
        DefaultPreferencesDialog dlg;
        Object obj = null;
        dlg = null;
        GCHandle gch = (GCHandle)(IntPtr)controlPtr;
        obj = gch.Target;
        if (obj != null) {
            dlg = (DefaultPreferencesDialog)obj;
            if (dlg != null) {
                return dlg.OnlyShowMatlabWarningInOutputWindow;
            }
        }
        return false;
    }
    /// <summary>
    /// Enables or disables the web server setting in the dialog.
    /// </summary>
    internal unsafe static void SetWebServerEnabled(void* controlPtr, [MarshalAs(UnmanagedType.U1)] bool isChecked) {
        DefaultPreferencesDialog dlg;
        Object obj = null;
        dlg = null;
        GCHandle gch = (GCHandle)(IntPtr)controlPtr;
        obj = gch.Target;
        if (obj != null) {
            dlg = (DefaultPreferencesDialog)obj;
            if (dlg != null) {
                dlg.WebServerEnabled = isChecked;
            }
        }
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool GetWebServerEnabled(void* controlPtr) {
        DefaultPreferencesDialog dlg;
        Object obj = null;
        dlg = null;
        GCHandle gch = (GCHandle)(IntPtr)controlPtr;
        obj = gch.Target;
        if (obj != null) {
            dlg = (DefaultPreferencesDialog)obj;
            if (dlg != null) {
                return dlg.WebServerEnabled;
            }
        }
        return false;
    }
    /// <summary>
    /// The port value is forwarded with no range check.
    /// </summary>
    internal unsafe static void SetPortNumber(void* controlPtr, int value) {
        DefaultPreferencesDialog dlg;
        Object obj = null;
        dlg = null;
        GCHandle gch = (GCHandle)(IntPtr)controlPtr;
        obj = gch.Target;
        if (obj != null) {
            dlg = (DefaultPreferencesDialog)obj;
            if (dlg != null) {
                dlg.PortNumber = value;
            }
        }
    }
    internal unsafe static int GetPortNumber(void* controlPtr) {
        DefaultPreferencesDialog dlg;
        Object obj = null;
        dlg = null;
        GCHandle gch = (GCHandle)(IntPtr)controlPtr;
        obj = gch.Target;
        if (obj != null) {
            dlg = (DefaultPreferencesDialog)obj;
            if (dlg != null) {
                return (int)dlg.PortNumber;
            }
        }
        return -1;
    }
    /// <summary>
    /// Takes a double, so fractional timeouts reach the dialog as they are.
    /// </summary>
    internal unsafe static void SetServerTimeout(void* controlPtr, double value) {
        DefaultPreferencesDialog dlg;
        Object obj = null;
        dlg = null;
        GCHandle gch = (GCHandle)(IntPtr)controlPtr;
        obj = gch.Target;
        if (obj != null) {
            dlg = (DefaultPreferencesDialog)obj;
            if (dlg != null) {
                dlg.ServerTimeout = value;
            }
        }
    }
    /// <summary>
    /// The double timeout is cast to int, which truncates toward zero. For example, a stored 2.9
    /// comes back as 2 and 0.5 comes back as 0. The result is -1 only when the target is null.
    /// </summary>
    internal unsafe static int GetServerTimeout(void* controlPtr) {
        DefaultPreferencesDialog dlg;
        Object obj = null;
        dlg = null;
        GCHandle gch = (GCHandle)(IntPtr)controlPtr;
        obj = gch.Target;
        if (obj != null) {
            dlg = (DefaultPreferencesDialog)obj;
            if (dlg != null) {
                return (int)dlg.ServerTimeout;
            }
        }
        return -1;
    }
    /// <summary>
    /// A null path becomes an empty string because of the String(sbyte*) constructor, so the dialog
    /// never receives null from this function.
    /// </summary>
    internal unsafe static void SetRootDirectory(void* controlPtr, sbyte* path) {
        DefaultPreferencesDialog dlg;
        Object obj = null;
        dlg = null;
        GCHandle gch = (GCHandle)(IntPtr)controlPtr;
        obj = gch.Target;
        if (obj != null) {
            dlg = (DefaultPreferencesDialog)obj;
            if (dlg != null) {
                dlg.RootDirectory = new String(path);
            }
        }
    }
    /// <summary>
    /// Follows the same buffer rules as GetMatlabEngineLocation: it returns the managed character
    /// count, and copies only when dir is non-null.
    /// </summary>
    internal unsafe static int GetRootDirectory(void* controlPtr, sbyte* dir, int bufferLength) {
        string rootDir;
        int length;
        DefaultPreferencesDialog dlg;
        Object obj = null;
        dlg = null;
        rootDir = null;

        GCHandle gch = (GCHandle)(IntPtr)controlPtr;
        obj = gch.Target;
        length = 0;
        if (obj != null) {
            dlg = (DefaultPreferencesDialog)obj;
            if (dlg != null) {
                rootDir = dlg.RootDirectory;

                if (rootDir != null) {
                    length = rootDir.Length;
                }

                if (dir != null) {
                    MarshalAndCopyStringToAnsiBuffer(rootDir, dir, bufferLength);
                }

                return length;
            }
        }
        return length;
    }
    /// <summary>
    /// Stores the converted ANSI path as the dialog's log file.
    /// </summary>
    internal unsafe static void SetLogFile(void* controlPtr, sbyte* path) {
        DefaultPreferencesDialog dlg;
        Object obj = null;
        dlg = null;
        GCHandle gch = (GCHandle)(IntPtr)controlPtr;
        obj = gch.Target;
        if (obj != null) {
            dlg = (DefaultPreferencesDialog)obj;
            if (dlg != null) {
                dlg.LogFile = new String(path);
            }
        }
    }
    /// <summary>
    /// The buffer parameter is named dir, but it receives the log file string. The length and copy
    /// rules match GetRootDirectory.
    /// </summary>
    internal unsafe static int GetLogFile(void* controlPtr, sbyte* dir, int bufferLength) {
        string logFile;
        int length;
        DefaultPreferencesDialog dlg;
        Object obj = null;
        dlg = null;
        logFile = null;

        GCHandle gch = (GCHandle)(IntPtr)controlPtr;
        obj = gch.Target;
        length = 0;
        if (obj != null) {
            dlg = (DefaultPreferencesDialog)obj;
            if (dlg != null) {
                logFile = dlg.LogFile;

                if (logFile != null) {
                    length = logFile.Length;
                }

                if (dir != null) {
                    MarshalAndCopyStringToAnsiBuffer(logFile, dir, bufferLength);
                }

                return length;
            }
        }
        // A null target gives 0, the same result as a dialog whose LogFile is null.
        return length;
    }
    #endregion

}
