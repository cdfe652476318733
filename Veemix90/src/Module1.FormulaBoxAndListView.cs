/*
 * Native-callable shims that let unmanaged code drive managed editor and list controls through
 * opaque pointers. Factory methods construct a DotNetListView, DotNetScpiEditBox or DotNetTextBox,
 * write its window handle to the caller's out-pointer and return a GCHandle converted to a
 * pointer. Apart from the pool setup, the remaining methods turn such a pointer back into a
 * GCHandle, cast its Target to the expected control type and forward the call. Failures are
 * swallowed and reported as false, -1, null or no effect. Member-list entries travel through a
 * malloc'd pool that SetupIntelliPromptMemberListPool creates and AddIntelliPromptMemberList
 * consumes and frees.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;
using Agilent.Vee.UIControls;

internal unsafe partial class Module1 
{
    /// <summary>
    /// Returns the formula box's CanRedo flag; a null pointer, a handle whose target is not a
    /// DotNetFormulaBox, or any other exception yields false.
    /// </summary>
    internal static  bool GetDotNetFormulaCanRedo(void* aTextBox)
    {
        if (aTextBox == null)
        {
            return false;
        }

        // Converting the IntPtr back recovers the handle made when the control was wrapped without
        // freeing it, so the control stays reachable for later calls.
        GCHandle gch = (GCHandle) ((IntPtr) aTextBox);

        try
        {
            return ((DotNetFormulaBox) gch.Target).CanRedo;
        }
        catch (Exception)
        {
        }
        return false;
    }

    /// <summary>
    /// Undoes the last edit in the formula box; a null pointer or any exception leaves it
    /// unchanged.
    /// </summary>
    internal static  void DotNetFormulaUndo(void* aTextBox)
    {
        if (aTextBox == null)
        {
            return;
        }

        GCHandle gch = (GCHandle) ((IntPtr) aTextBox);

        try
        {
            ((DotNetFormulaBox) gch.Target).Undo();
        }
        catch (Exception)
        {
        }
    }
    internal static  void DotNetFormulaRedo(void* aTextBox)
    {
        if (aTextBox == null)
        {
            return;
        }

        GCHandle gch = (GCHandle) ((IntPtr) aTextBox);

        try
        {
            ((DotNetFormulaBox) gch.Target).Redo();
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Applies the read-only state plus RGB background and text colors; each component is expected
    /// in 0 to 255.
    /// </summary>
    internal static unsafe void SetDotNetFormulaReadonly(void* aTextBox, bool readOnly, int r, int g, int b, int rText, int gText, int bText)
    {
        DotNetFormulaBox formulaBox = null;

        if (aTextBox == null)
        {
            return;
        }

        GCHandle gch = (GCHandle) ((IntPtr) aTextBox);

        try
        {
            formulaBox = (DotNetFormulaBox) gch.Target;
            formulaBox.ReadOnly = readOnly;
            // Color.FromArgb throws for a component outside 0 to 255; since ReadOnly is assigned
            // first, r = 300 still changes the read-only state but leaves both colors untouched.
            formulaBox.BackColor = System.Drawing.Color.FromArgb(r, g, b);
            formulaBox.ForeColor = System.Drawing.Color.FromArgb(rText, gText, bText);
        }
        catch (Exception)
        {
        }
    }

    internal static unsafe void ShowDotNetFormulaHScrollBar(void* aTextBox, bool bShowHScrollBar)
    {
        if (aTextBox == null)
        {
            return;
        }

        GCHandle gch = (GCHandle) ((IntPtr) aTextBox);

        try
        {
            // The vertical bar is kept in both branches; the flag only decides whether a
            // horizontal bar is added.
            if (bShowHScrollBar)
                ((DotNetFormulaBox) gch.Target).ScrollBarType = ScrollBarType.Both;
            else
                ((DotNetFormulaBox) gch.Target).ScrollBarType = ScrollBarType.Vertical;
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Turns bracket highlighting in the formula box on or off.
    /// </summary>
    internal static unsafe void ShowDotNetFormulaMatchingBrackets(void* aTextBox, bool bMatchingBrackets)
    {
        DotNetFormulaBox formulaBox = null;

        if (aTextBox == null)
        {
            return;
        }

        GCHandle gch = (GCHandle) ((IntPtr) aTextBox);

        try
        {
            formulaBox = (DotNetFormulaBox) gch.Target;
            formulaBox.BracketHighlightingVisible = bMatchingBrackets;
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Allocates an unmanaged array of size pool items with malloc and points the write cursor at
    /// its start; it must run before AddIntelliPromptMemberList, which reads exactly
    /// memberListPoolSize entries and then frees the buffer.
    /// </summary>
    internal static unsafe void SetupIntelliPromptMemberListPool(int size)
    {
	    memberListPoolSize = size;
	    // The byte count is size times the struct size; with a 24-byte struct, 10 items request
	    // 240 bytes. malloc does not zero memory, so every entry must be written before the pool
	    // is read.
	    memberListPool = (_IntelliPromptMemberListPoolItem*) (malloc((uint)(memberListPoolSize * sizeof(_IntelliPromptMemberListPoolItem))));
        memberListPoolNextItem = memberListPool;
    }

    /// <summary>
    /// Converts every pool entry into a member-list item, merges duplicates, adds the survivors in
    /// sorted order to the formula box's member list and then frees the pool, so one filled pool is
    /// consumed once.
    /// </summary>
    internal static unsafe void AddIntelliPromptMemberList(void* aTextBox)
    {
        ActiproSoftware.SyntaxEditor.IntelliPromptMemberListItem item;
        int index;
        SortedDictionary<String, IntelliPromptMemberListItem> items = null;
        string description = null;

        DotNetFormulaBox formulaBox = null;
        IntelliPromptMemberListItem existing = null;
        IntelliPromptMemberListItem[] itemArray = null;

        // A null pool means setup was not called or the pool was already consumed; returning here
        // also skips the free.
        if (aTextBox == null || memberListPool == null)
        {
            return;
        }

        GCHandle gch = (GCHandle) ((IntPtr) aTextBox);

        try
        {
            formulaBox = (DotNetFormulaBox) gch.Target;
            // Keys compare case-insensitively under the current culture, so "Sin" and "sin"
            // collide and the final list is alphabetical regardless of case.
            items = new SortedDictionary<String, IntelliPromptMemberListItem>(StringComparer.CurrentCultureIgnoreCase);
            for (index = 0; index < memberListPoolSize; index++)
            {
                // Descriptions are escaped so characters that IntelliPrompt markup would interpret
                // are shown literally.
                description = IntelliPrompt.EscapeMarkupText(new string(memberListPool[index].pszDescription));

                // A non-null insert-text pointer selects the constructor that also takes that
                // text; otherwise only display text, image index and description are passed.
                if (memberListPool[index].pszInsertText != null)
                    item = new IntelliPromptMemberListItem(new string(memberListPool[index].pszText), memberListPool[index].imageIndex, description, new string(memberListPool[index].pszInsertText), null);
                else
                    item = new IntelliPromptMemberListItem(new string(memberListPool[index].pszText), memberListPool[index].imageIndex, description);

                try
                {
                    // Add throws ArgumentException on a duplicate key, which triggers the merge
                    // rules below.
                    items.Add(item.Text, item);
                }
                catch (ArgumentException)
                {
                    existing = items[item.Text];
                    // For image indexes 4 and 5 a duplicate replaces the kept item only when both
                    // share that image index and the new text is shorter; otherwise the first one
                    // stays.
                    if (item.ImageIndex == 4 || item.ImageIndex == 5)
                    {
                        if (item.ImageIndex == existing.ImageIndex && item.Text.Length < existing.Text.Length)
                            items[item.Text] = item;
                    }
                    // Image index 21 always replaces the kept item, so the last such duplicate
                    // wins; duplicates with any other index are dropped.
                    if (item.ImageIndex == 21)
                        items[item.Text] = item;
                }
            }

            // SortedDictionary values enumerate in key order, so the array passed to AddRange is
            // already alphabetical.
            itemArray = new IntelliPromptMemberListItem[items.Count];
            items.Values.CopyTo(itemArray, 0);

            formulaBox.IntelliPrompt.MemberList.AddRange(itemArray);
        }
        catch (Exception)
        {
        }

        // This runs after the try block, so the pool is freed and nulled even when conversion or
        // adding threw part way through.
        free(memberListPool);
        memberListPool = null;
        return;
    }

    /// <summary>
    /// Adds an escaped line to the parameter-info tip; a null description pointer is ignored.
    /// </summary>
    internal static unsafe void AddIntelliPromptInfoTip(void* aTextBox, sbyte* itemDesc)
    {
        DotNetFormulaBox formulaBox = null;
        string description = null;

        if (aTextBox == null || itemDesc == null)
        {
            return;
        }

        GCHandle gch = (GCHandle) ((IntPtr) aTextBox);

        try
        {
            formulaBox = (DotNetFormulaBox) gch.Target;
            description = IntelliPrompt.EscapeMarkupText(new string(itemDesc));
            formulaBox.IntelliPrompt.ParameterInfo.Info.Add(description);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Clears every line indicator of the document, not only error ones, when the collection
    /// exists.
    /// </summary>
    internal static  void HideDotNetFormulaErrorTips(void* aTextBox)
    {
        DotNetFormulaBox formulaBox = null;

        if (aTextBox == null)
        {
            return;
        }

        GCHandle gch = (GCHandle) ((IntPtr) aTextBox);

        try
        {
            formulaBox = (DotNetFormulaBox) gch.Target;

            if (formulaBox.Document.LineIndicators != null)
            {
                formulaBox.Document.LineIndicators.Clear();
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Closes both IntelliPrompt popups: the parameter-info tip is hidden and the member list is
    /// aborted.
    /// </summary>
    internal static unsafe void HideDotNetFormulaIntelliWindows(void* aTextBox)
    {
        DotNetFormulaBox formulaBox = null;

        if (aTextBox == null)
        {
            return;
        }

        GCHandle gch = (GCHandle) ((IntPtr) aTextBox);

        try
        {
            formulaBox = (DotNetFormulaBox) gch.Target;
            formulaBox.IntelliPrompt.ParameterInfo.Hide();
            formulaBox.IntelliPrompt.MemberList.Abort();
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Passes head as the leading text and an empty string as the trailing text to
    /// InsertSurroundingText on the selected view.
    /// </summary>
    internal static unsafe void AddIntelliPromptEquationHead(void* aTextBox, sbyte* head)
    {
        DotNetFormulaBox formulaBox = null;

        if (aTextBox == null)
        {
            return;
        }

        GCHandle gch = (GCHandle) ((IntPtr) aTextBox);

        try
        {
            formulaBox = (DotNetFormulaBox) gch.Target;
            formulaBox.SelectedView.InsertSurroundingText(new string(head), string.Empty);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Replaces the escaped description of whichever member-list item is selected at the time of
    /// the call.
    /// </summary>
    internal static unsafe void AddIntelliPromptMemberItemDescription(void* aTextBox, sbyte* itemDesc)
    {
        DotNetFormulaBox formulaBox = null;

        if (aTextBox == null || itemDesc == null)
        {
            return;
        }

        GCHandle gch = (GCHandle) ((IntPtr) aTextBox);

        try
        {
            formulaBox = (DotNetFormulaBox) gch.Target;
            formulaBox.IntelliPrompt.MemberList.SelectedItem.Description =
            IntelliPrompt.EscapeMarkupText(new string(itemDesc));
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Suspends layout and then disposes the formula box; exceptions during teardown are swallowed.
    /// </summary>
    internal static  void ReleaseActiporResource(void* aTextBox)
    {
        DotNetFormulaBox formulaBox = null;

        if (aTextBox == null)
        {
            return;
        }

        GCHandle gch = (GCHandle) ((IntPtr) aTextBox);

        try
        {
            formulaBox = (DotNetFormulaBox) gch.Target;
            formulaBox.SuspendLayout();
            if (formulaBox != null)
            {
                formulaBox.Dispose();
                return;
            }
            return;
        }
        catch (Exception)
        {
        }

        return;
    }

    /// <summary>
    /// Creates a list view parented to the given window, writes its window handle to *pHandle and
    /// returns a GCHandle pointer, which is the aListView argument the list-view methods below
    /// expect. a, b, c and d go to the constructor unchanged.
    /// </summary>
    internal static unsafe void* GetDotNetListView(void** pHandle, void* parentHandle, void* viewId, int a, int b, int c, int d, bool showHScrollBar)
    {
        DotNetListView listView = new DotNetListView((IntPtr) viewId, (IntPtr) parentHandle, a, b, c, d, showHScrollBar);

        *pHandle = listView.Handle.ToPointer();

        // A normal GCHandle keeps the list view from being collected while only native code refers
        // to it.
        GCHandle gch = GCHandle.Alloc(listView);
        return ((IntPtr) gch).ToPointer();
    }

    internal static unsafe void* DotNetListViewPrintToBitmap(void* aListView)
    {
        if (aListView == null)
        {
            return null;
        }

        GCHandle gch = (GCHandle) ((IntPtr) aListView);

        try
        {
            // GetHbitmap creates a new GDI bitmap each call; the returned HBITMAP belongs to the
            // caller, which must release it with DeleteObject.
            return ((DotNetListView) gch.Target).RenderToBitmap().GetHbitmap().ToPointer();
        }
        catch (Exception)
        {
        }
        return null;
    }

    /// <summary>
    /// Returns the first entry of SelectedIndices, or -1 when nothing is selected, the pointer is
    /// null or an exception occurs.
    /// </summary>
    internal static unsafe int GetFirstHighlightedLineIndex(void* aListView)
    {
        if (aListView == null)
        {
            return -1;
        }

        GCHandle gch = (GCHandle) ((IntPtr) aListView);

        try
        {
            if (((DotNetListView) gch.Target).SelectedIndices.Count != 0)
            {
                return ((DotNetListView) gch.Target).SelectedIndices[0];
            }
            return -1;
        }
        catch (Exception)
        {
        }
        return -1;
    }

    /// <summary>
    /// -1 marks failure, so callers can tell it apart from an empty list, which returns 0.
    /// </summary>
    internal static unsafe int GetDotNetListViewSize(void* aListView)
    {
        if (aListView == null)
        {
            return -1;
        }
        GCHandle gch = (GCHandle) ((IntPtr) aListView);

        try
        {
            return ((DotNetListView) gch.Target).Items.Count;
        }
        catch (Exception)
        {
        }
        return -1;
    }

    /// <summary>
    /// Same convention as the item count: 0 means nothing selected, -1 means the call failed.
    /// </summary>
    internal static unsafe int GetDotNetListViewSelectedSize(void* aListView)
    {
        if (aListView == null)
        {
            return -1;
        }

        GCHandle gch = (GCHandle) ((IntPtr) aListView);

        try
        {
            return ((DotNetListView) gch.Target).SelectedItems.Count;
        }
        catch (Exception)
        {
        }
        return -1;
    }

    /// <summary>
    /// The index is forwarded unchecked; out-of-range handling is up to HighlightAtLine, and any
    /// exception it throws is swallowed.
    /// </summary>
    internal static  void HighlightItemAtLine(void* aListView, int index)
    {
        DotNetListView listView = null;

        if (aListView == null)
        {
            return;
        }

        GCHandle gch = (GCHandle) ((IntPtr) aListView);

        try
        {
            listView = (DotNetListView) gch.Target;
            listView.HighlightAtLine(index);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Moves the list view's highlight to its top line; a null pointer or exception leaves it
    /// unchanged.
    /// </summary>
    internal static  void MoveToTopLine(void* aListView)
    {
        if (aListView == null)
        {
            return;
        }

        GCHandle gch = (GCHandle) ((IntPtr) aListView);

        try
        {
            ((DotNetListView) gch.Target).MoveToTopLine();
        }
        catch (Exception)
        {
        }
    }

    internal static  void MoveToNextLine(void* aListView)
    {
        if (aListView == null)
        {
            return;
        }

        GCHandle gch = (GCHandle) ((IntPtr) aListView);

        try
        {
            ((DotNetListView) gch.Target).MoveToNextLine();
        }
        catch (Exception)
        {
        }
    }

    internal static  void MoveToPreLine(void* aListView)
    {
        if (aListView == null)
        {
            return;
        }

        GCHandle gch = (GCHandle) ((IntPtr) aListView);

        try
        {
            ((DotNetListView) gch.Target).MoveToPreLine();
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// content is read as a null-terminated ANSI string in the system code page before being
    /// inserted at lineNum.
    /// </summary>
    internal static  void InsertItemAtIndex(void* aListView, int lineNum, sbyte* content)
    {
        string itemText = null;

        if (aListView == null)
        {
            return;
        }

        itemText = new string(content);
        GCHandle gch = (GCHandle) ((IntPtr) aListView);

        try
        {
            ((DotNetListView) gch.Target).InsertItemAtPos(lineNum, itemText);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Removes the item at lineNum; an invalid index or handle is swallowed as an exception.
    /// </summary>
    internal static  void DeleteItemAtIndex(void* aListView, int lineNum)
    {
        if (aListView == null)
        {
            return;
        }

        GCHandle gch = (GCHandle) ((IntPtr) aListView);

        try
        {
            ((DotNetListView) gch.Target).DeleteItemAtIndex(lineNum);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Replaces the text of the item at lineNum with the converted ANSI string.
    /// </summary>
    internal static  void UpdateItemContent(void* aListView, int lineNum, sbyte* content)
    {
        string itemText;

        if (aListView == null)
        {
            return;
        }

        GCHandle gch = (GCHandle) ((IntPtr) aListView);

        try
        {
            itemText = new string(content);
            ((DotNetListView) gch.Target).EditItemContent(lineNum, itemText);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Returns the native ANSI copy produced by MarshalAndCopyStringToAnsi, or null on a null
    /// pointer or failure.
    /// </summary>
    internal static unsafe sbyte* GetItemTextAt(void* aListView, int aPos)
    {
        if (aListView == null)
        {
            return null;
        }

        GCHandle gch = (GCHandle) ((IntPtr) aListView);

        try
        {
            return MarshalAndCopyStringToAnsi(((DotNetListView) gch.Target).GetItemTextAt(aPos));
        }
        catch (Exception)
        {
        }
        return null;
    }

    /// <summary>
    /// Returns the list view's LastHighlightItem, or -1 on a null pointer or failure.
    /// </summary>
    internal static unsafe int GetLastHighlightLine(void* aListView)
    {
        if (aListView == null)
        {
            return -1;
        }

        GCHandle gch = (GCHandle) ((IntPtr) aListView);

        try
        {
            return ((DotNetListView) gch.Target).LastHighlightItem;
        }
        catch (Exception)
        {
        }
        return -1;
    }

    /// <summary>
    /// Fills indexArray with the selected indices followed by a -1 terminator. size must equal the
    /// selection count plus one: for 3 selected items size must be 4, giving [i0, i1, i2, -1]. Any
    /// other size returns without touching the buffer.
    /// </summary>
    internal static unsafe void GetCurrentSelectedIndices(void* aListView, int* indexArray, int size)
    {
        int count;
        int index;
        DotNetListView listView = null;

        if (aListView == null)
        {
            return;
        }

        GCHandle gch = (GCHandle) ((IntPtr) aListView);

        listView = (DotNetListView) gch.Target;
        try
        {
            count = listView.SelectedIndices.Count;
            if (count + 1 != size)
            {
                return;
            }

            for (index = 0; index < count; index++)
            {
                indexArray[index] = listView.SelectedIndices[index];
            }

            indexArray[count] = -1;
            return;
        }
        catch (Exception)
        {
        }
        return;
    }

    /// <summary>
    /// Sets read-only mode, rebuilds colors for that mode, sets the 3D border and invalidates so
    /// the list repaints.
    /// </summary>
    internal static unsafe void SetDotNetListViewReadonly (void* aListView, bool readOnly)

    {
        DotNetListView listView = null;

        if (aListView == null)
        {
            return;
        }

        GCHandle gch = (GCHandle) ((IntPtr) aListView);

        listView = (DotNetListView) gch.Target;
        try
        {
            listView.ReadOnly = readOnly;
            listView.BuildColors();
            listView.BorderStyle = BorderStyle.Fixed3D;
            listView.Invalidate();
            return;
        }
        catch (Exception)
        {
        }
        return;
    }

    /// <summary>
    /// The six arguments are indexes, passed unchanged to UpdateColors for the normal, highlight
    /// and run states their names refer to.
    /// </summary>
    internal static  void SetDotNetListViewColors(void* aListView, int backColorIdx, int foreColorIdx, int 
    hlBackColorIdx, int hlForeColorIdx, int runBackColorIdx, int runForeColorIdx)
    {
        DotNetListView listView = null;

        if (aListView == null)
        {
            return;
        }

        GCHandle gch = (GCHandle) ((IntPtr) aListView);

        listView = (DotNetListView) gch.Target;
        try
        {
            listView.UpdateColors(backColorIdx, foreColorIdx, hlBackColorIdx, hlForeColorIdx, runBackColorIdx, 
            runForeColorIdx);
            return;
        }
        catch (Exception)
        {
        }
        return;
    }

    internal static  void SetFocusToDotNetListView(void* aListView)
    {
        DotNetListView listView = null;

        if (aListView == null)
        {
            return;
        }

        GCHandle gch = (GCHandle) ((IntPtr) aListView);

        listView = (DotNetListView) gch.Target;
        try
        {
            listView.SetFocusToSelf();
            return;
        }
        catch (Exception)
        {
        }
        return;
    }

    /// <summary>
    /// Returns false on a null pointer or failure, the same answer as for a single selection.
    /// </summary>
    internal static  bool IsMultiSelected(void* aListView)
    {
        DotNetListView listView = null;

        if (aListView == null)
        {
            return false;
        }

        GCHandle gch = (GCHandle) ((IntPtr) aListView);

        listView = (DotNetListView) gch.Target;
        try
        {
            return listView.IsMultiSelected();
        }
        catch (Exception)
        {
        }
        return false;
    }

    internal static  void RefreshDotNetListView(void* aListView)
    {
        DotNetListView listView = null;

        if (aListView == null)
        {
            return;
        }

        GCHandle gch = (GCHandle) ((IntPtr) aListView);

        listView = (DotNetListView) gch.Target;
        try
        {
            listView.Refresh();
            return;
        }
        catch (Exception)
        {
        }
        return;
    }

    /// <summary>
    /// Maps 0 to OwnerDrawFixed, 1 to OwnerDrawVariable and any other value, such as 2 or -1, to
    /// Normal, then invalidates so the new mode is painted.
    /// </summary>
    internal static  void SetDotNetListViewDrawMode(void* aListView, int drawMode)
    {
        DotNetListView listView = null;

        if (aListView == null)
        {
            return;
        }

        GCHandle gch = (GCHandle) ((IntPtr) aListView);
        listView = (DotNetListView) gch.Target;
        try
        {
            switch (drawMode)
            {
                case 0:
                    listView.DrawMode = DrawMode.OwnerDrawFixed;
                    break;
                case 1:
                    listView.DrawMode = DrawMode.OwnerDrawVariable;
                    break;
                default:
                    listView.DrawMode = DrawMode.Normal;
                    break;
            }
            listView.Invalidate();
            return;
        }
        catch (Exception)
        {
        }
        return;
    }

    /// <summary>
    /// True only when something is selected, IsMultiSelected reports false and SelectedIndex
    /// differs from DefaultItemIndex; a single selection on the default item, no selection or a
    /// multi-selection all return false.
    /// </summary>
    internal static  bool IsSingleTransSelected (void* aListView)
    {
        DotNetListView listView = null;

        if (aListView == null)
        {
            return false;
        }

        GCHandle gch = (GCHandle) ((IntPtr) aListView);

        listView = (DotNetListView) gch.Target;
        try
        {
            if (listView.SelectedItems.Count != 0)
                if (!listView.IsMultiSelected())
                {
                    if (listView.SelectedIndex != listView.DefaultItemIndex)
                    {
                        return true;
                    }
                    return false;
                }
                else
                {
                    return false;
                }
            else
            {
                return false;
            }
        }
        catch (Exception)
        {
        }

        return false;
    }

    /// <summary>
    /// Creates the SCPI edit box, stores the file name read from the native string, writes its
    /// window handle to *pHandle and returns a GCHandle pointer for the scpiBox methods.
    /// </summary>
    internal static  unsafe void* GetDotNetScpiEditBox(void** pHandle, void* parentHandle, int a, int b, int c, 
    int d, sbyte* scpiFileName)
    {
        DotNetScpiEditBox editBox = new DotNetScpiEditBox((IntPtr) parentHandle, a, b, c, d);
        if (editBox != null)
            editBox.ScpiXmlFileName = new string(scpiFileName);
        *pHandle = editBox.Handle.ToPointer();

        GCHandle gch = GCHandle.Alloc(editBox);
        return ((IntPtr) gch).ToPointer();
    }

    /// <summary>
    /// Replaces the whole text and then selects all of it.
    /// </summary>
    internal static unsafe void SetDotNetScipText(void* scpiBox, sbyte* text)
    {
        DotNetScpiEditBox editBox = null;

        if (scpiBox == null)
        {
            return;
        }

        try
        {
            GCHandle gch = (GCHandle) ((IntPtr) scpiBox);

            editBox = (DotNetScpiEditBox) gch.Target;
            editBox.Text = new string(text);
            editBox.SelectedAllText();
            return;
        }
        catch (Exception)
        {
        }

        return;
    }

    /// <summary>
    /// Returns an ANSI copy held in the static scpiEditBoxText; each call frees the previous copy,
    /// so a returned pointer stays valid only until the next call and the caller must not free it.
    /// </summary>
    internal static unsafe sbyte* GetDotNetScipText(void* scpiBox)
    {
        DotNetScpiEditBox editBox = null;

        if (scpiBox == null)
        {
            return null;
        }

        try
        {
            GCHandle gch = (GCHandle) ((IntPtr) scpiBox);

            editBox = (DotNetScpiEditBox) gch.Target;
            if (editBox != null)
            {
                if (scpiEditBoxText != null)
                {
                    Marshal.FreeHGlobal((IntPtr) scpiEditBoxText);
                    scpiEditBoxText = null;
                }

                // StringToHGlobalAnsi allocates from the global heap, matching the FreeHGlobal
                // used to release the previous copy.
                scpiEditBoxText = (sbyte*) Marshal.StringToHGlobalAnsi(editBox.Text).ToPointer();
            }
        }
        catch (Exception)
        {
        }

        // If the target is null, the previous copy is returned unchanged; if allocation throws
        // after the free, null is returned.
        return scpiEditBoxText;
    }

    /// <summary>
    /// Creates the text box with the given layout and behavior flags, writes its window handle to
    /// *pHandle and returns a GCHandle pointer for SetDotNetWindowText.
    /// </summary>
    internal static unsafe void* GetDotNetTextBox(void** pHandle, void* parentHandle, void* viewId, int a, int b, int c, int d, bool showHScrollBar, bool textOnly, bool isModal, bool ignoreInput)
    {
        DotNetTextBox textBox = new DotNetTextBox((IntPtr) viewId, (IntPtr) parentHandle, a, b, c, d, showHScrollBar, textOnly, isModal, ignoreInput);
        *pHandle = textBox.Handle.ToPointer();

        GCHandle gch = GCHandle.Alloc(textBox);
        return ((IntPtr) gch).ToPointer();
    }

    internal static unsafe void SetDotNetWindowText(void* aTextBox, sbyte* text)
    {
        DotNetTextBox textBox = null;

        if (aTextBox == null)
        {
            return;
        }

        try
        {
            GCHandle gch = (GCHandle) ((IntPtr) aTextBox);

            textBox = (DotNetTextBox) gch.Target;
            // Text-only boxes take the string literally; others first try it as RTF.
            if (textBox.TextOnly)
            {
                textBox.Text = new string(text);
            }
            else
            {
                try
                {
                    // Setting Rtf throws ArgumentException for text that is not valid RTF; the
                    // fallback shows the string as plain text and sets IsOldStyle to record that.
                    textBox.Rtf = new string(text);
                }
                catch (ArgumentException)
                {
                    textBox.Text = new string(text);
                    textBox.IsOldStyle = true;
                }
            }

            return;
        }
        catch (Exception)
        {
        }

        return;
    }
}
