/*
 * Static entry points called from native code link the native side to managed Windows Forms text
 * boxes, add-in object hosts and IDE find-results services. Native callers hold each managed
 * object as a pointer made from a GCHandle. Each entry point turns that pointer back into a
 * GCHandle, takes its Target and casts it to DotNetTextBox or ExVeeObjectHost before acting.
 * EvoHostControlCreate allocates the host handle, and the other host calls reuse that same
 * pointer. Strings come in as null-terminated byte pointers, read with new string or
 * Marshal.PtrToStringAnsi, and go out through MarshalAndCopyStringToAnsi. Most text-box calls
 * swallow every exception, so a failed call stops at the failing step and leaves the earlier
 * changes in place.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.ComponentModel;
using Agilent.Vee.UIControls;
using Agilent.Vee.Win32Interop;
using Agilent.Vee.ActiveDocView;
using Agilent.Vee.Diagnostics.ErrorReporting;
using Agilent.Vee.VeerunInterop;
using Agilent.Vee.Services;
using Agilent.Vee.Ide;
using Agilent.Vee.Ide.Services;
using Agilent.Vee.ObjectModel;

// do not use namespace for the time being, it will affect the way VC++ recognize the
// type from mixed code runtime.

partial class Module1
{
    /// <summary>
    /// Applies a native font handle to the whole box, but only when the box is plain-text or still
    /// flagged IsOldStyle; a rich box that is neither keeps its current fonts and the call does
    /// nothing visible.
    /// </summary>
    internal unsafe static void SetDotNetTextBoxFont(void *aTextBox, void *hFont)
    {
        object temp = null;
        Font dotNetFont = null;
        DotNetTextBox veeDNTextBox = null;

        if (aTextBox != null)
        {
            // The pointer is an IntPtr made from a GCHandle, and its Target is the managed text
            // box; this conversion is outside the try, so any exception it raises reaches the
            // caller.
            GCHandle baseHandle = (GCHandle)(IntPtr)aTextBox;
            temp = baseHandle.Target;
            IntPtr fontPtr = (IntPtr)hFont;
            // Font.FromHfont also runs before the try, so any exception it raises reaches the
            // caller rather than being swallowed.
            dotNetFont = Font.FromHfont(fontPtr);
            try
            {
                veeDNTextBox = (DotNetTextBox)temp;
                if ((veeDNTextBox.TextOnly == true) || (veeDNTextBox.IsOldStyle == true))
                {
                    veeDNTextBox.Font = dotNetFont;

                    // IsOldStyle means that this object has not been rendered yet, so that when it is rendered
                    // it will not have the font when this Module function is called. This is to call
                    // UpdateVEEModel after the bits are saved in the RichTextBox itself,
					if (veeDNTextBox.IsOldStyle == true)
                    {
                        veeDNTextBox.UpdateVEEModel();
                        // Clearing the flag after the model update means only the first call on an
                        // old-style rich box sets its font; later calls on that box fail the outer
                        // test and change nothing.
                        veeDNTextBox.IsOldStyle = false;
                    }
                }
            }
            catch (Exception) { }
        }
    }


    /// <summary>
    /// Opens a modal font dialog seeded with the current selection's font and color and, unless the
    /// user cancels, applies the choice to the selection only, not to the whole box; the message
    /// sent beforehand goes to the box's window, and its result is not used.
    /// </summary>
    internal unsafe static void SetDotNetTextBoxFontAndColor(void *aTextBox)
    {
        object temp = null;
        FontDialog fontDialog = null;
        DotNetTextBox veeDNTextBox = null;

        if (aTextBox != null)
        {
            GCHandle baseHandle = (GCHandle)(IntPtr)aTextBox;
            temp = baseHandle.Target;
            veeDNTextBox = null;
            try
            {
                veeDNTextBox = (DotNetTextBox)temp;

                // Reading Handle creates the control's window if it does not exist yet, so the
                // message always has a target.
                IntPtr hTextBoxWnd = veeDNTextBox.Handle;
                // EM_HIDESELECTION
                int result = (int)(Win32NativeMethods.SendMessage(hTextBoxWnd, 1087, 0, 0));

                fontDialog = new FontDialog();
                // ShowColor adds the color picker, so font and color both come from this one
                // dialog.
                fontDialog.ShowColor = true;
                fontDialog.Font = veeDNTextBox.SelectionFont;
                Color curColor = veeDNTextBox.SelectionColor;
                fontDialog.Color = curColor;
                // Any result other than Cancel counts as acceptance.
                if (fontDialog.ShowDialog() != DialogResult.Cancel)
                {
                    veeDNTextBox.SelectionFont = fontDialog.Font;
                    Color newColor = fontDialog.Color;
                    veeDNTextBox.SelectionColor = newColor;
                }
            }
            catch (Exception) { }
        }
    }


    /// <summary>
    /// Only horizontal scrolling is toggled: true gives Both, false gives Vertical, so the vertical
    /// bar stays in both cases.
    /// </summary>
    internal unsafe static void ShowDotNetTextBoxHScrollBar(void *aTextBox, [MarshalAs(UnmanagedType.U1)] bool bShowHScrollBar)
    {
        object temp = null;
        if (aTextBox != null)
        {
            GCHandle baseHandle = (GCHandle)(IntPtr)aTextBox;
            temp = baseHandle.Target;
            try
            {
                if (bShowHScrollBar == true)
                {
                    ((DotNetTextBox)temp).ScrollBars = RichTextBoxScrollBars.Both;
                }
                else
                {
                    ((DotNetTextBox)temp).ScrollBars = RichTextBoxScrollBars.Vertical;
                }
            }
            catch (Exception) { }
        }
    }


    /// <summary>
    /// Puts text at the current selection: a plain-text box takes it literally, and a rich box
    /// first tries it as RTF. SelectedRtf throws ArgumentException for a string that is not valid
    /// RTF, and the handler then inserts the same string as plain text, so ordinary text can also
    /// be sent to a rich box. Other exception types are not caught here, though the finally block
    /// still runs.
    /// </summary>
    internal unsafe static void InsertDotNetTextBoxWithString(void *aTextBox, string text)
    {
        DotNetTextBox veeDNTextBox = null;

        object temp = null;
        if (aTextBox != null)
        {
            GCHandle baseHandle = (GCHandle)(IntPtr)aTextBox;
            temp = baseHandle.Target;
            veeDNTextBox = null;

            try
            {
                veeDNTextBox = ((DotNetTextBox)temp);
                if (veeDNTextBox.TextOnly == true)
                {
                    veeDNTextBox.SelectedText = text;
                }
                else
                {
                    veeDNTextBox.SelectedRtf = text;
                }
            }
            catch (ArgumentException)
            {
                try
                {
                    // The fallback applies only to rich boxes, since a plain-text box already took
                    // the plain path; a null text is skipped, and any error in the retry is
                    // swallowed.
                    if ((veeDNTextBox != null) && (text != null) && (veeDNTextBox.TextOnly == false))
                    {
                        // use text rather than RTF to paste into the target
                        veeDNTextBox.SelectedText = text;
                    }
                }
                catch (Exception) { }
            }
            finally
            {
                // give the textbox the focus
                if (veeDNTextBox != null)
                {
                    // Focus is set in finally, so the box gets it after a normal insert, after the
                    // fallback, and even when an exception escapes; it is skipped only when the
                    // cast never produced a box.
                    IntPtr hTextBoxWnd = veeDNTextBox.Handle;
                    int result = (int)(Win32NativeMethods.SetFocus(hTextBoxWnd));
                }
            }
        }
    }

    /// <summary>
    /// Reads a whole file and inserts its contents at the selection through
    /// InsertDotNetTextBoxWithString, so the same RTF-then-plain-text rules apply. If converting
    /// the name, opening the file or reading it fails, nothing is inserted, and the exception's
    /// message is shown as a caution when it is non-empty.
    /// </summary>
    internal unsafe static void InsertDotNetTextBoxWithFile(void *aTextBox, sbyte* fileName)
    {
        StreamReader sr = null;
        string e_msg = null;
        string fileText = null;
        Exception ex = null;

        try
        {
            // fileName is a null-terminated byte string; the StreamReader path constructor detects
            // a byte order mark and otherwise reads UTF-8.
            string pszfileName = new string(fileName);
            sr = new StreamReader(pszfileName);
            fileText = sr.ReadToEnd();
        }
        catch (Exception e) 
        { 
            ex = e;
            // For FileNotFoundExceptions, the Message will already indicate that the file is not found,
            // so we don't need to append our own extra messaging.
            e_msg = ex.Message;
            if (!String.IsNullOrEmpty(e_msg))
            {
                VeerunNativeMethods.reportCaution(e_msg);
            }
            if (sr != null)
            {
                // sr is non-null here only when opening succeeded and ReadToEnd then failed.
                sr.Close();
            }
            return;
        }

        // ReadToEnd returns an empty string, not null, for an empty file, so the insert still runs
        // and the box still gets focus.
        InsertDotNetTextBoxWithString(aTextBox, fileText);
        if (sr != null)
        {
            sr.Close();
        }
    }

    /// <summary>
    /// Converts the native string and inserts it exactly as InsertDotNetTextBoxWithString does; a
    /// null aTextBox is handled there.
    /// </summary>
    internal unsafe static void InsertDotNetTextBox(void *aTextBox, sbyte* pszText)
    {
        string text = null;

        text = new string(pszText);
        InsertDotNetTextBoxWithString(aTextBox, text);
    }

    /// <summary>
    /// Sets read-only mode plus back and text colors from RGB components. A read-only rich box
    /// loses its border, while an editable box or any plain-text box gets the 3D border.
    /// Color.FromArgb throws ArgumentException for a component outside 0-255, and the catch
    /// swallows it after ReadOnly and the border are already set. For example, r = 300 leaves both
    /// colors unchanged, while a bad rText still lets the back color through.
    /// </summary>
    internal unsafe static void SetDotNetTextBoxReadonly(void *aTextBox, [MarshalAs(UnmanagedType.U1)] bool readOnly, int r, int g, int b, 
                                                         int rText, int gText, int bText)
    {
        DotNetTextBox veeDNTextBox = null;

        object temp = null;
        if (aTextBox != null)
        {
            GCHandle baseHandle = (GCHandle)(IntPtr)aTextBox;
            temp = baseHandle.Target;
            veeDNTextBox = null;

            try
            {
                veeDNTextBox = (DotNetTextBox)temp;
                veeDNTextBox.ReadOnly = readOnly;

                if ((readOnly == true) && (veeDNTextBox.TextOnly == false))
                {
                    veeDNTextBox.BorderStyle = BorderStyle.None;
                }
                else
                {
                    veeDNTextBox.BorderStyle = BorderStyle.Fixed3D;
                }

                Color bkColor = System.Drawing.Color.FromArgb(r, g, b);
                veeDNTextBox.BackColor = bkColor;

                Color textColor = System.Drawing.Color.FromArgb(rText, gText, bText);
                veeDNTextBox.ForeColor = textColor;
            }
            catch (Exception) { }
        }
    }

    /// <summary>
    /// Sets only the back color; as in SetDotNetTextBoxReadonly, an out-of-range component throws
    /// inside the try and the color stays as it was.
    /// </summary>
    internal unsafe static void SetDotNetTextBoxBackgroundColor(void *aTextBox, int r, int g, int b)
    {
        DotNetTextBox veeDNTextBox = null;

        object temp = null;
        if (aTextBox != null)
        {
            GCHandle baseHandle = (GCHandle)(IntPtr)aTextBox;
            temp = baseHandle.Target;
            veeDNTextBox = null;

            try
            {
                veeDNTextBox = (DotNetTextBox)temp;
                Color bkColor = System.Drawing.Color.FromArgb(r, g, b);
                veeDNTextBox.BackColor = bkColor;
            }
            catch (Exception) { }
        }
    }

    /// <summary>
    /// Pushes the box's current contents into the model through UpdateVEEModel, swallowing any
    /// error that follows the handle conversion.
    /// </summary>
    internal unsafe static void DotNetTextBoxUpdateVEEModel(void *aTextBox)
    {
        object temp = null;

        if (aTextBox != null)
        {
            GCHandle baseHandle = (GCHandle)(IntPtr)aTextBox;
            temp = baseHandle.Target;

            try
            {
                ((DotNetTextBox)temp).UpdateVEEModel();
            }
            catch (Exception) { }
        }
    }

    /// <summary>
    /// Reports whether the box can undo; a null pointer or any failure after the handle conversion,
    /// such as a target that is not a DotNetTextBox, yields false. U1 marshaling returns a one-byte
    /// boolean to the native caller.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool GetDotNetWindowCanUndo(void *aTextBox)
    {
        object temp = null;
        if (aTextBox != null)
        {
            GCHandle baseHandle = (GCHandle)(IntPtr)aTextBox;
            temp = baseHandle.Target;
            try
            {
                return ((DotNetTextBox)temp).CanUndo;
            }
            catch (Exception) { return false; }
        }

        return false;
    }

    /// <summary>
    /// Same rules as GetDotNetWindowCanUndo, applied to redo.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool GetDotNetWindowCanRedo(void *aTextBox)
    {
        object temp = null;
        if (aTextBox != null)
        {
            GCHandle baseHandle = (GCHandle)(IntPtr)aTextBox;
            temp = baseHandle.Target;
            try
            {
                return ((DotNetTextBox)temp).CanRedo;
            }
            catch (Exception) { return false; }
        }

        return false;
    }

    /// <summary>
    /// Undoes the last edit; with nothing to undo it changes nothing, and a wrong target type is
    /// swallowed by the catch.
    /// </summary>
    internal unsafe static void DotNetWindowUndo(void *aTextBox)
    {
        object temp = null;
        if (aTextBox != null)
        {
            GCHandle baseHandle = (GCHandle)(IntPtr)aTextBox;
            temp = baseHandle.Target;
            try
            {
                ((DotNetTextBox)temp).Undo();
            }
            catch (Exception) { }
        }
    }

    /// <summary>
    /// Redo counterpart of DotNetWindowUndo, with the same swallowing of errors after the handle
    /// conversion.
    /// </summary>
    internal unsafe static void DotNetWindowRedo(void *aTextBox)
    {
        object temp = null;
        if (aTextBox != null)
        {
            GCHandle baseHandle = (GCHandle)(IntPtr)aTextBox;
            temp = baseHandle.Target;
            try
            {
                ((DotNetTextBox)temp).Redo();
            }

            catch (Exception) { }
        }
    }

    /// <summary>
    /// Draws the whole text, from character 0 to TextLength, onto a native device context inside
    /// the rectangle at pRect; a 120-character text gives the range 0 to 120. pRect is copied into
    /// a managed RECT with Marshal.PtrToStructure, so it must point to a RECT-shaped block.
    /// FormatRange is bracketed by FormatRangeDone calls before and after it.
    /// </summary>
    internal unsafe static void RenderDotNetTextBoxToDC(void *aTextBox, void *aDC, void *pRect)
    {
        DotNetTextBox veeDNTextBox = null;

        object temp = null;
        IntPtr hdc;
        int startPos;
        int endPos;
        if (aTextBox != null)
        {
            GCHandle baseHandle = (GCHandle)(IntPtr)aTextBox;
            temp = baseHandle.Target;
            try
            {
                veeDNTextBox = (DotNetTextBox)temp;
                veeDNTextBox.FormatRangeDone();

                startPos = 0;
                endPos = veeDNTextBox.TextLength;

                hdc = (IntPtr)aDC;
                veeDNTextBox.FormatRange((RECT)(Marshal.PtrToStructure((IntPtr)pRect, typeof(RECT))),
                               hdc, startPos, endPos);
                veeDNTextBox.FormatRangeDone();
            }
            catch (Exception) { }
        }
    }

    /// <summary>
    /// Produces RTF on a scratch RichTextBox: input that is already valid RTF is loaded as is, and
    /// anything else is loaded as plain text. In both cases the given font and RGB color are set
    /// before Rtf is read back into *pRTF. With a null text or a null pRTF, nothing is written and
    /// no box is created. Font.FromHfont and Color.FromArgb are outside any try, so an out-of-range
    /// color component throws to the caller.
    /// </summary>
    internal unsafe static void ConvertTextToRTF(sbyte *text, void *hFont, int r, int g, int b, sbyte **pRTF)
    {
        RichTextBox textBox = null;
        Font font = null;
        string txt = null;
        string RTF = null;

        if ((text == null) || (pRTF == null))
        {
            return;
        }

        textBox = new RichTextBox();
        IntPtr nativeFont = (IntPtr)hFont;
        font = Font.FromHfont(nativeFont);
        Color color = Color.FromArgb(r, g, b);

        // let's try this first, since if we're lucky, we'll render anyway -- this will catch an existing
        // RTF string.
        try
        {
            txt = new string(text);
            textBox.Rtf = txt;
        }
        catch (ArgumentException)
        {
            // The Rtf setter throws ArgumentException when the string is not RTF, and that is the
            // signal to load it as plain text instead.
            txt = new string(text);
            textBox.Text = txt;
        }
        

        textBox.Font = font;
        textBox.ForeColor = color;

        // The value read back is the box's own RTF serialization, so even plain input comes out as
        // a complete RTF document.
        RTF = textBox.Rtf;
        *pRTF = MarshalAndCopyStringToAnsi(RTF);
        // The scratch box and the managed Font made from hFont are disposed only after the RTF has
        // been copied out.
        textBox.Dispose();
        font.Dispose();
    }

    /// <summary>
    /// Sends a crash report through ErrorReporter.SendReport with two file paths and an error text,
    /// each read as an ANSI string. A null pointer becomes an empty string rather than null. For
    /// example, a report with only a minidump path sends that path plus two empty strings.
    /// </summary>
    internal unsafe static void excptnSendErrorReport(sbyte* pathToMinidump, sbyte* pathToCallStackMinidump, sbyte* errorInfo)
    {
        string minidumpPath = String.Empty;
        string callstackPath = null;
        string reportedExceptionString = null;

        minidumpPath = String.Empty;
        if (pathToMinidump != null)
        {
            minidumpPath = Marshal.PtrToStringAnsi((IntPtr)pathToMinidump);
        }

        callstackPath = String.Empty;
        if (pathToCallStackMinidump != null)
        {
            callstackPath = Marshal.PtrToStringAnsi((IntPtr)pathToCallStackMinidump);
        }

        reportedExceptionString = String.Empty;
        if (errorInfo != null)
        {
            reportedExceptionString = Marshal.PtrToStringAnsi((IntPtr)errorInfo);
        }

        ErrorReporter.SendReport(minidumpPath, callstackPath, reportedExceptionString);
    }

    /// <summary>
    /// Reads bytes up to the first zero byte into a new managed string, so the native buffer is not
    /// needed afterwards.
    /// </summary>
    internal unsafe static void ScalarConverter(sbyte *from, out string to)
    {
        // 
        // Convert c string to .Net string
        // 
        to = new string(from);
    }

    /// <summary>
    /// Overwrites *to with the pointer returned by MarshalAndCopyStringToAnsi, replacing whatever
    /// *to held.
    /// </summary>
    internal unsafe static void ScalarConverter(string from, sbyte **to)
    {
        // 
        // Convert .Net string to c string
        // 
        *to = MarshalAndCopyStringToAnsi(from);
    }

    //------------------------------------------IExtVeeObject------------------------------------
    //---------------------------------------------------------------------
    // This is basically a clone of "ObjCreate" function
    //---------------------------------------------------------------------
    internal unsafe static void* EvoHostControlCreate(sbyte *addinFullName, sbyte *assemblyName)
    {
        // Builds a host for the add-in named by the two native strings and allocates a normal
        // GCHandle for it. The handle's IntPtr, returned as void*, is the aEvoHost pointer that
        // every other host call here expects. The handle keeps the host reachable by the garbage
        // collector until the handle is freed.
        ExVeeObjectHost host = null;
        host = new ExVeeObjectHost(new string(addinFullName),
                                   new string(assemblyName));

        return ((IntPtr)GCHandle.Alloc(host)).ToPointer();
    }

    //---------------------------------------------------------------------
    // This is basically a clone of "Execute" function
    //---------------------------------------------------------------------
    internal unsafe static void EvoExecute(void *aEvoHost)
    {
        // Resolves aEvoHost back to its host and runs Execute. A null pointer returns at once, and
        // a handle with a null Target is skipped. A target of another type makes the cast throw,
        // and nothing here catches that exception.
        ExVeeObjectHost evoHost = null;
        object temp = null;

        if (aEvoHost == null)
        {
            return;
        }

        GCHandle baseHandle = (GCHandle)(IntPtr)aEvoHost;
        temp = baseHandle.Target;
        evoHost = (ExVeeObjectHost)temp;
        if (evoHost != null)
        {
            evoHost.Execute();
        }
    }

    //---------------------------------------------------------------------
    // This is basically a clone of "PreRun" function
    //---------------------------------------------------------------------
    internal unsafe static void EvoPreRun(void *aEvoHost)
    {
        // Same resolution and null rules as EvoExecute, then runs PreRun on the host.
        ExVeeObjectHost evoHost = null;
        object temp = null;

        if (aEvoHost == null)
        {
            return;
        }

        GCHandle baseHandle = (GCHandle)(IntPtr)aEvoHost;
        temp = baseHandle.Target;
        evoHost = (ExVeeObjectHost)temp;
        if (evoHost != null)
        {
            evoHost.PreRun();
        }
    }

    //---------------------------------------------------------------------
    // This is basically a clone of "PostRun" function
    //---------------------------------------------------------------------
    internal unsafe static void EvoPostRun(void *aEvoHost)
    {
        // Same resolution and null rules as EvoExecute, then runs PostRun on the host.
        ExVeeObjectHost evoHost = null;
        object temp = null;

        if (aEvoHost == null)
        {
            return;
        }

        GCHandle baseHandle = (GCHandle)(IntPtr)aEvoHost;
        temp = baseHandle.Target;
        evoHost = (ExVeeObjectHost)temp;
        if (evoHost != null)
        {
            evoHost.PostRun();
        }
    }

    //---------------------------------------------------------------------
    // This is basically a clone of "DefaultTitle" function
    //---------------------------------------------------------------------
    internal unsafe static sbyte* EvoGetDefaultTitle(void *aEvoHost)
    {
        // Returns the host's DefaultTitle as a native string, or null when the pointer or its
        // target is null.
        ExVeeObjectHost evoHost = null;
        object temp = null;

        if (aEvoHost == null)
        {
            return null;
        }

        GCHandle baseHandle = (GCHandle)(IntPtr)aEvoHost;
        temp = baseHandle.Target;
        evoHost = (ExVeeObjectHost)temp;
        if (evoHost != null)
        {
            return MarshalAndCopyStringToAnsi(evoHost.DefaultTitle);
        }
        else
        {
            return null;
        }
    }

    //---------------------------------------------------------------------
    // This is basically a clone of "Size=" function
    //---------------------------------------------------------------------
    internal unsafe static void SetSize(void *aEvoHost, int width, int height)
    {
        // A zero width or height is ignored and leaves the size as it was, but negative values are
        // not filtered; for example, (200, 0) does nothing while (200, -5) reaches the Size
        // setter.
        ExVeeObjectHost evoHost = null;
        object temp = null;

        if ((aEvoHost == null) || (width == 0) || (height == 0))
        {
            return;
        }

        GCHandle baseHandle = (GCHandle)(IntPtr)aEvoHost;
        temp = baseHandle.Target;
        evoHost = (ExVeeObjectHost)temp;
        if (evoHost != null)
        {
            Size size = new Size(width, height);
            evoHost.Size = size;
        }
    }

    //---------------------------------------------------------------------
    // This is basically a clone of "PrintToBitmap" function
    //---------------------------------------------------------------------
    internal unsafe static void* EvoPrintToBitmap(void *aEvoHost)
    {
        // Renders the host to a Bitmap and returns the handle from GetHbitmap, which creates a new
        // GDI bitmap for the native side to use and release. Any exception, including a wrong
        // target type, yields null.
        object temp = null;
        if (aEvoHost == null)
        {
            return null;
        }

        GCHandle baseHandle = (GCHandle)(IntPtr)aEvoHost;
        temp = baseHandle.Target;
        try
        {
            return (void *)((ExVeeObjectHost)temp).RenderToBitmap().GetHbitmap();
        }
        catch (Exception) { return null; }
    }

    //---------------------------------------------------------------------
    // This is basically a clone of "SetObjectData" function
    //---------------------------------------------------------------------
    internal unsafe static void SetObjectData(void *aEvoHost, sbyte *data)
    {
        // Replaces the host's ObjectData with a managed copy of the native string; a null data
        // pointer leaves ObjectData unchanged.
        ExVeeObjectHost evoHost = null;
        object temp = null;

        if ((aEvoHost == null) || (data == null))
        {
            return;
        }

        GCHandle baseHandle = (GCHandle)(IntPtr)aEvoHost;
        temp = baseHandle.Target;
        evoHost = (ExVeeObjectHost)temp;
        if (evoHost != null)
        {
            evoHost.ObjectData = new string(data);
        }
    }

    //---------------------------------------------------------------------
    // This is basically a clone of "GetObjectData" function
    //---------------------------------------------------------------------
    internal unsafe static sbyte* GetObjectData(void *aEvoHost)
    {
        // Returns ObjectData through MarshalAndCopyStringToAnsi, or null when the pointer or its
        // target is null; together with SetObjectData it moves the host's data across as one
        // string.
        ExVeeObjectHost evoHost = null;
        object temp = null;

        if (aEvoHost == null)
        {
            return null;
        }

        GCHandle baseHandle = (GCHandle)(IntPtr)aEvoHost;
        temp = baseHandle.Target;
        evoHost = (ExVeeObjectHost)temp;
        if (evoHost != null)
        {
            return MarshalAndCopyStringToAnsi(evoHost.ObjectData);
        }
        else
        {
            return null;
        }
    }

    //---------------------------------------------------------------------
    // This is basically a clone of "ShowHelp" function
    //---------------------------------------------------------------------
    internal unsafe static void EvoShowHelp(void *aEvoHost)
    {
        // Forwards to the host's ShowHelp; a null pointer or a null target does nothing.
        ExVeeObjectHost evoHost = null;
        object temp = null;

        if (aEvoHost == null)
        {
            return;
        }

        GCHandle baseHandle = (GCHandle)(IntPtr)aEvoHost;
        temp = baseHandle.Target;
        evoHost = (ExVeeObjectHost)temp;
        if (evoHost != null)
        {
            evoHost.ShowHelp();
        }
    }

    //---------------------------------------------------------------------
    // This is basically a clone of "GetVeeDataTypeOfTerminal" function
    // Returns value of veeDataType in VERMIX.H, -1 means error.
    //---------------------------------------------------------------------
    internal unsafe static int GetVeeDataTypeOfTerminal(void *aEvoHost, sbyte *name, int pinType, int *dimension)
    {
        // Looks up the data type and dimension of the terminal with this name and pin type. On
        // success, *dimension receives schema.Dimension and the type code is returned. On a null
        // pointer or a null target, -1 is returned and *dimension is not written.
        ExVeeObjectHost evoHost = null;
        object temp = null;
        DataTypeSchema schema;

        if (aEvoHost == null)
        {
            return -1;
        }

        GCHandle baseHandle = (GCHandle)(IntPtr)aEvoHost;
        temp = baseHandle.Target;
        evoHost = (ExVeeObjectHost)temp;
        if (evoHost != null)
        {
            schema = evoHost.GetVeeDataTypeOfTerminal(new string(name), pinType);
            *dimension = schema.Dimension;
            return schema.DataType;
        }
        else
        {
            return -1;
        }
    }

    //---------------------------------------------------------------------
    // This is basically a clone of "ClearTerminalValue" function
    //---------------------------------------------------------------------
    internal unsafe static void ClearTerminalValue(void *aEvoHost, sbyte *terminalName, int pinType)
    {
        // Clears an input terminal by passing null as its value to SetValueOnInputTerminal.
        ExVeeObjectHost evoHost = null;
        object temp = null;

        if (aEvoHost == null)
        {
            return;
        }

        GCHandle baseHandle = (GCHandle)(IntPtr)aEvoHost;
        temp = baseHandle.Target;
        evoHost = (ExVeeObjectHost)temp;
        if (evoHost != null)
        {
            evoHost.SetValueOnInputTerminal(new string(terminalName), null, pinType);
        }
    }

    //---------------------------------------------------------------------
    // This is basically a clone of "VdcDataFromNet" function
    //---------------------------------------------------------------------
    internal unsafe static void VdcDataFromDotNet(void *aEvoHost, sbyte *OutputTerminalName,
        int *type, void **data, int* rank, int **dimSize, int *numOfElements)
    {
        // Copies the value of a named output terminal into native memory: *type receives the type
        // code, and the StructArray helper for that element type fills data, rank, dimSize and
        // numOfElements. For arrays the element type decides, so an int[] and a single int both
        // map to VERMIX_INT and the int** overload. A null pointer, null target, null value, or a
        // type outside the nine handled here leaves every output parameter untouched.
        ExVeeObjectHost evoHost = null;
        object temp = null;
        object outputData = null;
        Type dataType = null;

        if (aEvoHost == null)
        {
            return;
        }

        GCHandle baseHandle = (GCHandle)(IntPtr)aEvoHost;
        temp = baseHandle.Target;
        evoHost = (ExVeeObjectHost)temp;
        if (evoHost == null)
        {
            return;
        }
        outputData = evoHost.GetValueOfOutputTerminal(new string(OutputTerminalName));
        if (outputData == null)
        {
            return;
        }

        dataType = outputData.GetType();
        if (dataType.IsArray)
        {
            dataType = dataType.GetElementType();
        }
        if (dataType.Equals(typeof(System.Boolean)))
        {
            *type = (int)veeDataType.VERMIX_BOOLEAN;
            // Booleans use their own helper, and the buffer is passed as int** rather than a
            // bool-typed pointer.
            StructArrayFromBoolArrayList(outputData, (int **)data, rank, dimSize, numOfElements);
        }
        else if (dataType.Equals(typeof(System.Byte)))
        {
            *type = (int)veeDataType.VERMIX_BYTE;
            StructArrayFromArrayList(outputData, (byte **)data, rank, dimSize, numOfElements);            
        }
        else if (dataType.Equals(typeof(System.Int16)))
        {
            *type = (int)veeDataType.VERMIX_SHORT;
            StructArrayFromArrayList(outputData, (short **)data, rank, dimSize, numOfElements);            
        }
        else if (dataType.Equals(typeof(System.UInt16)))
        {
            *type = (int)veeDataType.VERMIX_WORD;
            StructArrayFromArrayList(outputData, (ushort **)data, rank, dimSize, numOfElements);
        }
        else if (dataType.Equals(typeof(System.Int32)))
        {
            *type = (int)veeDataType.VERMIX_INT;
            StructArrayFromArrayList(outputData, (int **)data, rank, dimSize, numOfElements);
        }
        else if (dataType.Equals(typeof(System.Int64)))
        {
            *type = (int)veeDataType.VERMIX_LONG;
            StructArrayFromArrayList(outputData, (long **)data, rank, dimSize, numOfElements);
        }
        else if (dataType.Equals(typeof(System.Single)))
        {
            *type = (int)veeDataType.VERMIX_FLOAT;
            StructArrayFromArrayList(outputData, (float **)data, rank, dimSize, numOfElements);
        }
        else if (dataType.Equals(typeof(System.Double)))
        {
            *type = (int)veeDataType.VERMIX_DBL;
            StructArrayFromArrayList(outputData, (double **)data, rank, dimSize, numOfElements);
        }
        else if (dataType.Equals(typeof(System.String)))
        {
            *type = (int)veeDataType.VERMIX_STRING;
            // Strings are passed as sbyte***, that is, a buffer of native string pointers.
            StructArrayFromArrayList(outputData, (sbyte ***)data, rank, dimSize, numOfElements);
        }
    }

    //---------------------------------------------------------------------
    // This is basically a clone of "AddedTerminalEvent" function
    //---------------------------------------------------------------------
    internal unsafe static void AddTerminalEvent(void *aEvoHost, sbyte *terminalName, int pinType)
    {
        // Tells the host that a terminal with this name and pin type was added; a null pointer or
        // a null target does nothing.
        ExVeeObjectHost evoHost = null;
        object temp = null;

        if (aEvoHost == null)
        {
            return;
        }

        GCHandle baseHandle = (GCHandle)(IntPtr)aEvoHost;
        temp = baseHandle.Target;
        evoHost = (ExVeeObjectHost)temp;
        if (evoHost != null)
        {
            evoHost.AddedTerminalEvent(new string(terminalName), pinType);
        }
    }

    //---------------------------------------------------------------------
    // This is basically a clone of "RemovedTerminalEvent" function
    // With this function, the .Net object can can remove references to
    // any memory allocated under the .Net managed environment.
    // After callout completes, it is possible but not safe to call back
    // RefEvoView to save the EvoView on the .Net object.
    //---------------------------------------------------------------------
    internal unsafe static void RemoveTerminalEvent(void *aEvoHost, sbyte *terminalName, int pinType)        
    {
        // Forwards the removal to RemovedTerminalEvent under the same null rules as
        // AddTerminalEvent.
        ExVeeObjectHost evoHost = null;
        object temp = null;

        if (aEvoHost == null)
        {
            return;
        }

        GCHandle baseHandle = (GCHandle)(IntPtr)aEvoHost;
        temp = baseHandle.Target;
        evoHost = (ExVeeObjectHost)temp;
        if (evoHost != null)
        {
            evoHost.RemovedTerminalEvent(new string(terminalName), pinType);
        }
    }

    /// <summary>
    /// Hands the host the native view pointer unchanged as an IntPtr; a null host or a null view
    /// returns without calling the host.
    /// </summary>
    internal unsafe static void RefEvoView(void *aEvoHost, void *aEvoView)
    {
        ExVeeObjectHost evoHost = null;
        object temp = null;
        if ((aEvoHost == null) || (aEvoView == null))
        {
            return;
        }

        GCHandle baseHandle = (GCHandle)(IntPtr)aEvoHost;
        temp = baseHandle.Target;
        evoHost = (ExVeeObjectHost)temp;
        if (evoHost != null)
        {
            IntPtr aEvoViewPtr = (IntPtr)aEvoView;
            evoHost.RefEvoView(aEvoViewPtr);
        }
    }

    /// <summary>
    /// Writes one byte through the bool pointer: 0 for zero and 1 for any other value, so 5 and -1
    /// both give 1.
    /// </summary>
    internal unsafe static void ScalarConverter(int from, bool *to)
    {
        *(sbyte*)to = (from == 0) ? (sbyte)0 : (sbyte)1;
    }

    /// <summary>
    /// The same-type overloads copy the value unchanged into the native slot.
    /// </summary>
    internal unsafe static void ScalarConverter(byte from, byte *to)
    {
        *to = from;
    }

    internal unsafe static void ScalarConverter(short from, short *to)
    {
        *to = from;
    }

    internal unsafe static void ScalarConverter(ushort from, ushort *to)
    {
        *to = from;
    }

    internal unsafe static void ScalarConverter(int from, int *to)
    {
        *to = from;
    }

    internal unsafe static void ScalarConverter(long from, long *to)
    {
        *to = from;
    }

    internal unsafe static void ScalarConverter(float from, float *to)
    {
        *to = from;
    }

    internal unsafe static void ScalarConverter(double from, double *to)
    {
        *to = from;
    }

    /// <summary>
    /// Convert.ToInt32 maps true to 1 and false to 0; U1 marshaling makes the incoming bool a
    /// single byte.
    /// </summary>
    internal unsafe static void ScalarConverter([MarshalAs(UnmanagedType.U1)]bool from, int *to)
    {
        *to = Convert.ToInt32(from);
    }


    /// <summary>
    /// ComputeRelativePath handles VEE external file original relative paths. 
    /// It is assumed that the file directory always convert to VeeExternalFilesStorageRoot, but Vee Storage Root passed in
    /// might be a temporary one, like for save as or save copy as etc.
    /// </summary>
    /// <param name="workingDir">The current Vee storage root directory</param>
    /// <param name="fileDir">The directory to the file</param>
    /// <returns>A relative path from the workingDir to the file passed in</returns>
    internal unsafe static sbyte* ComputeRelativePath(sbyte *workingDir, sbyte *fileDir)
    {
        // Both paths are split on backslashes, and the last segment of fileDir is treated as the
        // file name, not as a directory.
        string workDir = null;
        string fileDirect = null;
        char[] spliter = null;
        string[] workDirSpliter = null;
        string[] fileDirSpliter = null;
        int size;
        string relativePath = null;
        int i;

        workDir = new string(workingDir);
        fileDirect = new string(fileDir);

        // spliter for splitting path into directory names.
        spliter = new char[1];
        spliter[0] = '\\';
        workDirSpliter = workDir.Split(spliter);
        fileDirSpliter = fileDirect.Split(spliter);

        // If not the same root drive, any relative path computation is meaningless 
        if (workDirSpliter[0] != fileDirSpliter[0])
        {
            // Different first segments, such as C: against D:, return fileDir unchanged as a full
            // path.
            return MarshalAndCopyStringToAnsi(fileDirect);
        }
        else
        {
        // If in the Vee external file root, no relative path is necessary to the path names
        /** warning: the current implemenation does not handle the situation when VEE external files have folders. The Vee file are
        ** always convert to be stored in VeeExternalFilesStorageRoot, so it shouldn't be a problem, but if we enable sub folders
        ** within VeeExternalFilesStorageRoot in the future, this method will need to be changed.
        **/
            if (fileDirSpliter.Length == 2)
            {
                // A file directly under the root, such as C:\f.txt, gives \f.txt whatever the
                // working directory is.
                relativePath = "\\" + fileDirSpliter[1];
                return MarshalAndCopyStringToAnsi(relativePath);
            }
            else
            {
                // Loop through all the directories to find the first non-matching point
                int commonLength;
                // commonLength is the smaller segment count, so the comparison loop never indexes
                // past either array.
                if (workDirSpliter.Length < fileDirSpliter.Length)
                {
                    commonLength = workDirSpliter.Length;
                }
                else
                {
                    commonLength = fileDirSpliter.Length;
                }
                int minArrayLength = commonLength;
                int endSearch = 0;
                int matchPos = 0;
                // matchPos ends as the count of leading segments shared by both paths, because the
                // loop stops at the first mismatch.
                for (i = 0; (i < minArrayLength) && (endSearch == 0); i++)
                {
                    if (workDirSpliter[i] == fileDirSpliter[i])
                    {
                        matchPos = i + 1;
                    }
                    else
                    {
                        endSearch = 1;
                    }
                }

                // Take out all the matching directory names and replace with '..\' and concatenate with the remaining directory path
                relativePath = "";
                
                // Adds one ..\ for each working-directory segment past the shared part, then the
                // file's remaining directories. For example, working C:\a\b and file C:\a\c\f.txt
                // give matchPos 2 and the result ..\c\f.txt. Working C:\a with file C:\a\f.txt
                // gives just f.txt.
                for (i = matchPos; i < workDirSpliter.Length; i ++)
                {
                    relativePath = relativePath + "..\\";
                }
                // The loop stops before the last segment so that the file name is appended exactly
                // once below.
                for (i = matchPos; i < (fileDirSpliter.Length - 1); i++)
                {
                    relativePath = relativePath + fileDirSpliter[i] + "\\";
                }

                // fill the file name to the end of the path
                relativePath = relativePath + fileDirSpliter[fileDirSpliter.Length - 1];

                return MarshalAndCopyStringToAnsi(relativePath);
            }
         }
    }


    /// <summary>
    /// GetUserDocumentPath returns the default path of the Personal folder of the process
    /// </summary>
    /// <returns>
    /// Default path of the Personal folder of the current process
    /// </returns>
    internal unsafe static sbyte *GetUserDocumentPath()
    {
        string userPath = null;
        
        // The Personal folder gets a trailing backslash so that a file name can be appended
        // directly; if GetFolderPath returns an empty string, the result is a single backslash.
        userPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        
        // Returns it to user with a "\\" at the end to append new file name
        return MarshalAndCopyStringToAnsi(userPath + "\\");
    }

    /// <summary>
    /// Raises the Edit.FindResults command through the command bar service; if no such service is
    /// registered, nothing happens.
    /// </summary>
    internal static void CreateFindResults()
    {
        ICommandBarManager cmdService = null;
        cmdService = (ICommandBarManager)ServiceManager.Instance.GetService(typeof(SCommandBarManager));
        if (cmdService != null)
        {
            cmdService.RaiseCommand("Edit.FindResults");
        }
    }

    /// <summary>
    /// Each find-results wrapper fetches IFindResultsInternal from ServiceManager on every call and
    /// does nothing when the service is missing; here the native summary is copied to a managed
    /// string before being passed on.
    /// </summary>
    internal unsafe static void SFindResultsInternal_SetSummary(sbyte* summary)
    {
        IFindResultsInternal fri = null;
        string sum = null;
        fri = (IFindResultsInternal)ServiceManager.Instance.GetService(typeof(SFindResultsInternal));
        if (fri != null)
        {
            sum = new string(summary);
            fri.SetSummary(sum);
        }
    }

    /// <summary>
    /// Same lookup as SFindResultsInternal_SetSummary, then passes the name to SetName.
    /// </summary>
    internal unsafe static void SFindResultsInternal_SetName(sbyte* name)
    {
        IFindResultsInternal fri = null;
        string s_name = null;
        fri = (IFindResultsInternal)ServiceManager.Instance.GetService(typeof(SFindResultsInternal));
        if (fri != null)
        {
            s_name = new string(name);
            fri.SetName(s_name);
        }
    }

    /// <summary>
    /// Same lookup as SFindResultsInternal_SetSummary, then passes the scope to SetScope.
    /// </summary>
    internal unsafe static void SFindResultsInternal_SetScope(sbyte* scope)
    {
        IFindResultsInternal fri = null;
        string s_scope = null;
        fri = (IFindResultsInternal)ServiceManager.Instance.GetService(typeof(SFindResultsInternal));
        if (fri != null)
        {
            s_scope = new string(scope);
            fri.SetScope(s_scope);
        }
    }

    /// <summary>
    /// Passes the advanced-mode flag, marshaled as one byte, to SetAdvance.
    /// </summary>
    internal unsafe static void SFindResultsInternal_SetIsAdvance([MarshalAs(UnmanagedType.U1)]bool isAdvance)
    {
        IFindResultsInternal fri = null;
        fri = (IFindResultsInternal)ServiceManager.Instance.GetService(typeof(SFindResultsInternal));
        if (fri != null)
        {
            fri.SetAdvance(isAdvance);
        }
    }

    /// <summary>
    /// Asks the service to clear its find data; with no service registered, nothing happens.
    /// </summary>
    internal unsafe static void SFindResultsInternal_ClearFindData()
    {
        IFindResultsInternal fri = null;
        fri = (IFindResultsInternal)ServiceManager.Instance.GetService(typeof(SFindResultsInternal));
        if (fri != null)
        {
            fri.ClearFindData();
        }
    }

    /// <summary>
    /// Passes one data string, copied from native memory, to SetFindData along with its row and
    /// column.
    /// </summary>
    internal unsafe static void SFindResultsInternal_SetFindData(sbyte* data, int row, int column)
    {
        IFindResultsInternal fri = null;
        string s_data = null;
        fri = (IFindResultsInternal)ServiceManager.Instance.GetService(typeof(SFindResultsInternal));
        if (fri != null)
        {
            s_data = new string(data);
            fri.SetFindData(s_data, row, column);
        }
    }

    /// <summary>
    /// Asks the service to display the find data it holds.
    /// </summary>
    internal static void SFindResultsInternal_DisplayFindData()
    {
        IFindResultsInternal fri = null;
        fri = (IFindResultsInternal)ServiceManager.Instance.GetService(typeof(SFindResultsInternal));
        if (fri != null)
        {
            fri.DisplayFindData();
        }
    }

    /// <summary>
    /// Passes the enable flag, marshaled as one byte, to FindButtonState.
    /// </summary>
    internal static void SFindResultsInternal_FindButtonState([MarshalAs(UnmanagedType.U1)]bool enable)
    {
        IFindResultsInternal fri = null;
        fri = (IFindResultsInternal)ServiceManager.Instance.GetService(typeof(SFindResultsInternal));
        if (fri != null)
        {
            fri.FindButtonState(enable);
        }
    }
}
