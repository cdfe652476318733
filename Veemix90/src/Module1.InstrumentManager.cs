/*
 * Static bridge functions let native code drive the instrument manager, the two most-recently-used
 * control lists and the instrument manager tool window through services fetched from
 * ServiceManager. Each function looks up its service again on every call, turns incoming
 * null-terminated ANSI pointers into managed strings and raw pointers into IntPtr handles, and
 * hands results back as ANSI copies made by MarshalAndCopyStringToAnsi, raw pointers or one-byte
 * bools. When a service is missing, void functions do nothing, pointer functions return null, int
 * functions return -1 and bool functions return false. No state is kept here between calls; tree
 * items are known only by the opaque handles the service gives out.
 */
using Agilent.Vee.Ide.Services;
using Agilent.Vee.Ide.ToolWindows;
using Agilent.Vee.ObjectModel;
using Agilent.Vee.Services;
using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
    /// <summary>
    /// Adds an entry to the .NET controls list, passing all four strings to the four-argument
    /// IMruControls.Add overload.
    /// </summary>
    internal static unsafe void SMruDotNetControls_Add(sbyte* name, sbyte* selectorName, sbyte* execarg1, sbyte* execarg2)
    {
        // GetService returns object, and casting null to an interface yields null, so the check
        // below catches a missing service; a registered object of another type would instead throw
        // InvalidCastException here.
        IMruControls service = (IMruControls) ServiceManager.Instance.GetService(typeof (SMruDotNetControls));
        if (service == null)
            return;
        // new string(sbyte*) reads bytes up to the first zero byte, so every argument must be
        // null-terminated; a null pointer gives an empty string.
        service.Add(new string(name), new string(selectorName), new string(execarg1), new string(execarg2));
    }

    /// <summary>
    /// Clears the whole .NET controls list in one call.
    /// </summary>
    internal static void SMruDotNetControls_RemoveAll()
    {
        IMruControls service = (IMruControls) ServiceManager.Instance.GetService(typeof (SMruDotNetControls));
        if (service == null)
            return;
        service.RemoveAll();
    }

    /// <summary>
    /// Uses the same IMruControls interface as the .NET functions but a different service key, and
    /// the three-argument Add overload with only one exec argument.
    /// </summary>
    internal static unsafe void SMruActiveXControls_Add(sbyte* name, sbyte* selectorName, sbyte* execarg1)
    {
        IMruControls service = (IMruControls) ServiceManager.Instance.GetService(typeof (SMruActiveXControls));
        if (service == null)
            return;
        service.Add(new string(name), new string(selectorName), new string(execarg1));
    }

    internal static void SMruActiveXControls_RemoveAll()
    {
        IMruControls service = (IMruControls) ServiceManager.Instance.GetService(typeof (SMruActiveXControls));
        if (service == null)
            return;
        service.RemoveAll();
    }

    /// <summary>
    /// Returns an ANSI copy of the text the service builds from the tree, or null when the service
    /// is missing, so native callers must handle null.
    /// </summary>
    internal static unsafe sbyte* SInstrumentManagerInternal_IOPrintTreeView()
    {
        IInstrumentManagerInternal service = (IInstrumentManagerInternal) ServiceManager.Instance.GetService(typeof (SInstrumentManagerInternal));
        if (service == null)
            return null;
        return MarshalAndCopyStringToAnsi(service.IOPrintTreeView());
    }

    /// <summary>
    /// Inserts a tree node under hParent; param is stored as an opaque IntPtr, and the returned
    /// handle is the value the navigation, get, set, select and delete functions below accept.
    /// </summary>
    internal static unsafe void* SInstrumentManagerInternal_IOInsertItem(sbyte* name, void* param, void* hParent, int iImageIndex)
    {
        IInstrumentManagerInternal service = (IInstrumentManagerInternal) ServiceManager.Instance.GetService(typeof (SInstrumentManagerInternal));
        if (service == null)
            return null;
        return service.IOInsertItem(new string(name), new IntPtr(param), new IntPtr(hParent), iImageIndex).ToPointer();
    }

    internal static void SInstrumentManagerInternal_IOClearTreeView()
    {
        IInstrumentManagerInternal service = (IInstrumentManagerInternal) ServiceManager.Instance.GetService(typeof (SInstrumentManagerInternal));
        if (service == null)
            return;
        service.IOClearTreeView();
    }

    /// <summary>
    /// Returns the handle of the first child of hParent; together with IOGetNextSiblingItem this
    /// lets native code walk a node's children by handle.
    /// </summary>
    internal static unsafe void* SInstrumentManagerInternal_IOGetChildItem(void* hParent)
    {
        IInstrumentManagerInternal service = (IInstrumentManagerInternal) ServiceManager.Instance.GetService(typeof (SInstrumentManagerInternal));
        if (service == null)
            return null;
        return service.IOGetChildItem(new IntPtr(hParent)).ToPointer();
    }

    /// <summary>
    /// Handles only change type here: void* to IntPtr on the way in and IntPtr.ToPointer on the way
    /// out, so the service sees and returns the same values native code holds.
    /// </summary>
    internal static unsafe void* SInstrumentManagerInternal_IOGetNextSiblingItem(void* hItem)
    {
        IInstrumentManagerInternal service = (IInstrumentManagerInternal) ServiceManager.Instance.GetService(typeof (SInstrumentManagerInternal));
        if (service == null)
            return null;
        return service.IOGetNextSiblingItem(new IntPtr(hItem)).ToPointer();
    }

    internal static unsafe void* SInstrumentManagerInternal_IOGetPrevSiblingItem(void* hItem)
    {
        IInstrumentManagerInternal service = (IInstrumentManagerInternal) ServiceManager.Instance.GetService(typeof (SInstrumentManagerInternal));
        if (service == null)
            return null;
        return service.IOGetPrevSiblingItem(new IntPtr(hItem)).ToPointer();
    }

    /// <summary>
    /// Null is returned when the service is missing; any other null comes from the service's own
    /// result.
    /// </summary>
    internal static unsafe void* SInstrumentManagerInternal_IOGetParentItem(void* hItem)
    {
        IInstrumentManagerInternal service = (IInstrumentManagerInternal) ServiceManager.Instance.GetService(typeof (SInstrumentManagerInternal));
        if (service == null)
            return null;
        return service.IOGetParentItem(new IntPtr(hItem)).ToPointer();
    }

    /// <summary>
    /// Deletes the node identified by hItem.
    /// </summary>
    internal static unsafe void SInstrumentManagerInternal_IODeleteItem(void* hItem)
    {
        IInstrumentManagerInternal service = (IInstrumentManagerInternal) ServiceManager.Instance.GetService(typeof (SInstrumentManagerInternal));
        if (service == null)
            return;
        service.IODeleteItem(new IntPtr(hItem));
    }

    /// <summary>
    /// Selects the node identified by hItem.
    /// </summary>
    internal static unsafe void SInstrumentManagerInternal_IOSelectItem(void* hItem)
    {
        IInstrumentManagerInternal service = (IInstrumentManagerInternal) ServiceManager.Instance.GetService(typeof (SInstrumentManagerInternal));
        if (service == null)
            return;
        service.IOSelectItem(new IntPtr(hItem));
    }

    /// <summary>
    /// MarshalAs U1 returns the bool as a single byte, 0 or 1, instead of the default four-byte
    /// Win32 BOOL.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool SInstrumentManagerInternal_IOGetItem(void* hItem, void* tvi)
    {
        // The cast comes before the service lookup so the fallback path below can still write into
        // the caller's structure; tvi must point to a writable VTV_ITEM either way.
        VTV_ITEM* item = (VTV_ITEM*) tvi;
        IInstrumentManagerInternal service = (IInstrumentManagerInternal) ServiceManager.Instance.GetService(typeof (SInstrumentManagerInternal));
        if (service != null)
        {
            // A fresh info object is filled in by the service, then copied field by field into the
            // native structure.
            InstrumentManagerDataInfo dataInfo = new InstrumentManagerDataInfo();
            service.IOGetItem(new IntPtr(hItem), dataInfo);
            item->pszText = MarshalAndCopyStringToAnsi(dataInfo.Name);
            // The image index is truncated to 16 bits, so 70000 would arrive as 4464 (70000 -
            // 65536).
            item->iImage = (short) dataInfo.ImageIndex;
            item->pParam = dataInfo.Parameter.ToPointer();
            // hItem is not written here because the caller already supplied it.
            return true;
        }
        // Only pszText is reset on failure; iImage, pParam and hItem keep whatever the caller's
        // structure held.
        item->pszText = null;
        return false;
    }

    /// <summary>
    /// Unlike IOGetItem, this allocates its own VTV_ITEM and also fills hItem, since the caller has
    /// no handle for the selection yet.
    /// </summary>
    internal static unsafe void* SInstrumentManagerInternal_IOGetSelectedItem()
    {
        IInstrumentManagerInternal service = (IInstrumentManagerInternal) ServiceManager.Instance.GetService(typeof (SInstrumentManagerInternal));
        if (service == null)
            return null;
        InstrumentManagerDataInfo selected = service.IOGetSelectedItem();
        // Both a missing service and an empty selection return null.
        if (selected == null)
            return null;
        // The block from malloc is not freed here, so it passes to the caller along with the
        // string copy in pszText.
        VTV_ITEM* item = (VTV_ITEM*) malloc((uint) sizeof(VTV_ITEM));
        item->pszText = MarshalAndCopyStringToAnsi(selected.Name);
        item->iImage = (short) selected.ImageIndex;
        item->pParam = selected.Parameter.ToPointer();
        item->hItem = selected.Handle.ToPointer();
        return item;
    }

    /// <summary>
    /// Updates an existing node; the arguments mirror IOInsertItem with hItem in place of hParent.
    /// </summary>
    internal static unsafe void SInstrumentManagerInternal_IOSetItem(sbyte* name, void* param, void* hItem, int iImageIndex)
    {
        IInstrumentManagerInternal service = (IInstrumentManagerInternal) ServiceManager.Instance.GetService(typeof (SInstrumentManagerInternal));
        if (service == null)
            return;
        service.IOSetItem(new string(name), new IntPtr(param), new IntPtr(hItem), iImageIndex);
    }

    /// <summary>
    /// btnEnum is passed through unchecked; its meaning is defined by the service.
    /// </summary>
    internal static void SInstrumentManagerInternal_IOEnableButton(int btnEnum, [MarshalAs(UnmanagedType.U1)] bool enable)
    {
        IInstrumentManagerInternal service = (IInstrumentManagerInternal) ServiceManager.Instance.GetService(typeof (SInstrumentManagerInternal));
        if (service == null)
            return;
        service.IOEnableButton(btnEnum, enable);
    }

    /// <summary>
    /// The &amp;&amp; short-circuits, so the dialog is only requested when the service exists, and
    /// false covers both a missing service and a false result.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool SInstrumentManagerInternal_RaiseShowAutoConfig([MarshalAs(UnmanagedType.U1)] bool bCheckIDN, [MarshalAs(UnmanagedType.U1)] bool bMultiDetect)
    {
        IInstrumentManagerInternal service = (IInstrumentManagerInternal) ServiceManager.Instance.GetService(typeof (SInstrumentManagerInternal));
        return service != null && service.IOShowAutoConfig(bCheckIDN, bMultiDetect);
    }

    /// <summary>
    /// The check-IDN result is read back from the service in a separate call rather than returned
    /// by RaiseShowAutoConfig.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool SInstrumentManagerInternal_IOGetAutoConfigCheckIDNResult()
    {
        IInstrumentManagerInternal service = (IInstrumentManagerInternal) ServiceManager.Instance.GetService(typeof (SInstrumentManagerInternal));
        return service != null && service.IOGetAutoConfigCheckIDNResult();
    }

    /// <summary>
    /// Same read-back pattern for the multi-detect result.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool SInstrumentManagerInternal_IOGetAutoConfigMultiDetectResult()
    {
        IInstrumentManagerInternal service = (IInstrumentManagerInternal) ServiceManager.Instance.GetService(typeof (SInstrumentManagerInternal));
        return service != null && service.IOGetAutoConfigMultiDetectResult();
    }

    /// <summary>
    /// Disables selection in the interface-select dialog.
    /// </summary>
    internal static void SInstrumentManagerInternal_IOSelectInterfaceDisableSelection()
    {
        IInstrumentManagerInternal service = (IInstrumentManagerInternal) ServiceManager.Instance.GetService(typeof (SInstrumentManagerInternal));
        if (service == null)
            return;
        service.IOInterfaceSelectDisableSelection();
    }

    /// <summary>
    /// Returns the service's int result, or -1 when the service is missing.
    /// </summary>
    internal static int SInstrumentManagerInternal_IOSelectInterfaceShowDialog()
    {
        IInstrumentManagerInternal service = (IInstrumentManagerInternal) ServiceManager.Instance.GetService(typeof (SInstrumentManagerInternal));
        return service == null ? -1 : service.IOInterfaceSelectShowDialog();
    }

    /// <summary>
    /// Sets the bus type value the interface-select dialog starts with.
    /// </summary>
    internal static void SInstrumentManagerInternal_IOSelectInterfaceInitialBusTypeValue(int value)
    {
        IInstrumentManagerInternal service = (IInstrumentManagerInternal) ServiceManager.Instance.GetService(typeof (SInstrumentManagerInternal));
        if (service == null)
            return;
        service.IOInterfaceSelectInitialBusTypeValue(value);
    }

    /// <summary>
    /// Adds a bus type entry to the interface-select dialog, giving a display string and its int
    /// value.
    /// </summary>
    internal static unsafe void SInstrumentManagerInternal_RaiseIOIntAddBusTypeEvent(sbyte* type, int value)
    {
        IInstrumentManagerInternal service = (IInstrumentManagerInternal) ServiceManager.Instance.GetService(typeof (SInstrumentManagerInternal));
        if (service == null)
            return;
        service.IOInterfaceSelectAddBusType(new string(type), value);
    }

    /// <summary>
    /// Disables the instrument properties dialog.
    /// </summary>
    internal static void SInstrumentManagerInternal_IOInstrPropDisable()
    {
        IInstrumentManagerInternal service = (IInstrumentManagerInternal) ServiceManager.Instance.GetService(typeof (SInstrumentManagerInternal));
        if (service == null)
            return;
        service.IOInstrPropDisable();
    }

    /// <summary>
    /// Returns the edit dialog's bool result, or false when the service is missing.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool SInstrumentManagerInternal_IOInstrPropEditDlg()
    {
        IInstrumentManagerInternal service = (IInstrumentManagerInternal) ServiceManager.Instance.GetService(typeof (SInstrumentManagerInternal));
        if (service == null)
            return false;
        return service.IOInstrPropEditDlg();
    }

    /// <summary>
    /// Adds a bus type choice to the instrument properties, pairing a display string with an int
    /// value.
    /// </summary>
    internal static unsafe void SInstrumentManagerInternal_IOInstrAddBusType(sbyte* type, int value)
    {
        IInstrumentManagerInternal service = (IInstrumentManagerInternal) ServiceManager.Instance.GetService(typeof (SInstrumentManagerInternal));
        if (service == null)
            return;
        service.IOInstrAddBusType(new string(type), value);
    }

    /// <summary>
    /// Returns the chosen bus type value, or -1 when the service is missing.
    /// </summary>
    internal static int SInstrumentManagerInternal_IOInstrGetBusTypeValue()
    {
        IInstrumentManagerInternal service = (IInstrumentManagerInternal) ServiceManager.Instance.GetService(typeof (SInstrumentManagerInternal));
        return service == null ? -1 : service.IOInstrGetBusTypeValue();
    }

    /// <summary>
    /// Sets the bus type the instrument properties start with.
    /// </summary>
    internal static void SInstrumentManagerInternal_IOInstrInitialBusType(int value)
    {
        IInstrumentManagerInternal service = (IInstrumentManagerInternal) ServiceManager.Instance.GetService(typeof (SInstrumentManagerInternal));
        if (service == null)
            return;
        service.IOInstrInitialBusType(value);
    }

    /// <summary>
    /// The SICL address travels as a plain int in both directions; the getter below returns -1 when
    /// the service is missing.
    /// </summary>
    internal static void SInstrumentManagerInternal_IOInstrSetSiclAddress(int value)
    {
        IInstrumentManagerInternal service = (IInstrumentManagerInternal) ServiceManager.Instance.GetService(typeof (SInstrumentManagerInternal));
        if (service == null)
            return;
        service.IOInstrSetSiclAddress(value);
    }

    internal static int SInstrumentManagerInternal_IOInstrGetSiclAddress()
    {
        IInstrumentManagerInternal service = (IInstrumentManagerInternal) ServiceManager.Instance.GetService(typeof (SInstrumentManagerInternal));
        return service == null ? -1 : service.IOInstrGetSiclAddress();
    }

    /// <summary>
    /// Sets the gateway text; AddGateway below adds a choice, and SetGatewaySelection picks one by
    /// its string.
    /// </summary>
    internal static unsafe void SInstrumentManagerInternal_IOInstrSetGateway(sbyte* value)
    {
        IInstrumentManagerInternal service = (IInstrumentManagerInternal) ServiceManager.Instance.GetService(typeof (SInstrumentManagerInternal));
        if (service == null)
            return;
        service.IOInstrSetGateway(new string(value));
    }

    /// <summary>
    /// Passes a sample SICL address string to the service.
    /// </summary>
    internal static unsafe void SInstrumentManagerInternal_IOInstrSetSiclAddrSample(sbyte* value)
    {
        IInstrumentManagerInternal service = (IInstrumentManagerInternal) ServiceManager.Instance.GetService(typeof (SInstrumentManagerInternal));
        if (service == null)
            return;
        service.IOInstrSetSiclAddrSample(new string(value));
    }

    /// <summary>
    /// Adds one gateway string as a choice.
    /// </summary>
    internal static unsafe void SInstrumentManagerInternal_IOInstrAddGateway(sbyte* value)
    {
        IInstrumentManagerInternal service = (IInstrumentManagerInternal) ServiceManager.Instance.GetService(typeof (SInstrumentManagerInternal));
        if (service == null)
            return;
        service.IOInstrAddGateway(new string(value));
    }

    internal static unsafe void SInstrumentManagerInternal_IOInstrSetGatewaySelection(sbyte* value)
    {
        IInstrumentManagerInternal service = (IInstrumentManagerInternal) ServiceManager.Instance.GetService(typeof (SInstrumentManagerInternal));
        if (service == null)
            return;
        service.IOInstrSetGatewaySelection(new string(value));
    }

    /// <summary>
    /// Returns an ANSI copy of the gateway text, or null when the service is missing.
    /// </summary>
    internal static unsafe sbyte* SInstrumentManagerInternal_IOInstrGetGateway()
    {
        IInstrumentManagerInternal service = (IInstrumentManagerInternal) ServiceManager.Instance.GetService(typeof (SInstrumentManagerInternal));
        if (service == null)
            return null;
        return MarshalAndCopyStringToAnsi(service.IOInstrGetGateway());
    }

    /// <summary>
    /// Returns the selected gateway as an ANSI copy, or null when the service is missing.
    /// </summary>
    internal static unsafe sbyte* SInstrumentManagerInternal_IOInstrGetGatewaySelection()
    {
        IInstrumentManagerInternal service = (IInstrumentManagerInternal) ServiceManager.Instance.GetService(typeof (SInstrumentManagerInternal));
        if (service == null)
            return null;
        return MarshalAndCopyStringToAnsi(service.IOInstrGetGatewaySelection());
    }

    /// <summary>
    /// Unlike the SICL address, the VISA address travels as a string.
    /// </summary>
    internal static unsafe void SInstrumentManagerInternal_IOInstrSetVisaAddress(sbyte* value)
    {
        IInstrumentManagerInternal service = (IInstrumentManagerInternal) ServiceManager.Instance.GetService(typeof (SInstrumentManagerInternal));
        if (service == null)
            return;
        service.IOInstrSetVisaAddress(new string(value));
    }

    /// <summary>
    /// Returns an ANSI copy of the VISA address, or null when the service is missing.
    /// </summary>
    internal static unsafe sbyte* SInstrumentManagerInternal_IOInstrGetVisaAddress()
    {
        IInstrumentManagerInternal service = (IInstrumentManagerInternal) ServiceManager.Instance.GetService(typeof (SInstrumentManagerInternal));
        if (service == null)
            return null;
        return MarshalAndCopyStringToAnsi(service.IOInstrGetVisaAddress());
    }

    /// <summary>
    /// Passes a sample VISA address string to the service.
    /// </summary>
    internal static unsafe void SInstrumentManagerInternal_IOInstrSetVisaAddrSample(sbyte* value)
    {
        IInstrumentManagerInternal service = (IInstrumentManagerInternal) ServiceManager.Instance.GetService(typeof (SInstrumentManagerInternal));
        if (service == null)
            return;
        service.IOInstrSetVisaAddrSample(new string(value));
    }

    /// <summary>
    /// Adds a Nidaq driver type choice, pairing a display string with an int value.
    /// </summary>
    internal static unsafe void SInstrumentManagerInternal_IOInstrAddNidaqDriverType(sbyte* type, int value)
    {
        IInstrumentManagerInternal service = (IInstrumentManagerInternal) ServiceManager.Instance.GetService(typeof (SInstrumentManagerInternal));
        if (service == null)
            return;
        service.IOInstrAddNidaqDriverType(new string(type), value);
    }

    /// <summary>
    /// Sets the Nidaq driver type by int value.
    /// </summary>
    internal static void SInstrumentManagerInternal_IOInstrSetNidaqDriverType(int value)
    {
        IInstrumentManagerInternal service = (IInstrumentManagerInternal) ServiceManager.Instance.GetService(typeof (SInstrumentManagerInternal));
        if (service == null)
            return;
        service.IOInstrSetNidaqDriverType(value);
    }

    /// <summary>
    /// Returns the Nidaq driver type value, or -1 when the service is missing.
    /// </summary>
    internal static int SInstrumentManagerInternal_IOInstrGetNidaqDriverType()
    {
        IInstrumentManagerInternal service = (IInstrumentManagerInternal) ServiceManager.Instance.GetService(typeof (SInstrumentManagerInternal));
        return service == null ? -1 : service.IOInstrGetNidaqDriverType();
    }

    /// <summary>
    /// Returns the Nidaq driver type as text rather than as its int value, or null when the service
    /// is missing.
    /// </summary>
    internal static unsafe sbyte* SInstrumentManagerInternal_IOInstrGetNidaqDriverTypeString()
    {
        IInstrumentManagerInternal service = (IInstrumentManagerInternal) ServiceManager.Instance.GetService(typeof (SInstrumentManagerInternal));
        if (service == null)
            return null;
        return MarshalAndCopyStringToAnsi(service.IOInstrGetNidaqDriverTypeString());
    }

    /// <summary>
    /// SetInstrName sets the instrument name, while AddInstrName below adds a name as a choice.
    /// </summary>
    internal static unsafe void SInstrumentManagerInternal_IOInstrSetInstrName(sbyte* value)
    {
        IInstrumentManagerInternal service = (IInstrumentManagerInternal) ServiceManager.Instance.GetService(typeof (SInstrumentManagerInternal));
        if (service == null)
            return;
        service.IOInstrSetInstrName(new string(value));
    }

    /// <summary>
    /// Adds one instrument name string as a choice.
    /// </summary>
    internal static unsafe void SInstrumentManagerInternal_IOInstrAddInstrName(sbyte* value)
    {
        IInstrumentManagerInternal service = (IInstrumentManagerInternal) ServiceManager.Instance.GetService(typeof (SInstrumentManagerInternal));
        if (service == null)
            return;
        service.IOInstrAddInstrName(new string(value));
    }

    /// <summary>
    /// Clears the device list view.
    /// </summary>
    internal static void SInstrumentManagerInternal_IOInstrClearDeviceListView()
    {
        IInstrumentManagerInternal service = (IInstrumentManagerInternal) ServiceManager.Instance.GetService(typeof (SInstrumentManagerInternal));
        if (service == null)
            return;
        service.IOInstrClearDeviceListView();
    }

    /// <summary>
    /// Uses the window manager service rather than the instrument manager service, so it also works
    /// before the instrument manager exists.
    /// </summary>
    internal static void SInstrumentManagerInternal_CreateToolWindow()
    {
        IWindowManager service = (IWindowManager) ServiceManager.Instance.GetService(typeof (SWindowManager));
        if (service == null)
            return;
        // Returning early when the window is already listed keeps a second instrument manager
        // window from being created.
        if (service.ToolWindows.Contains(ToolWindowId.InstrumentManagerWindow))
            return;
        ((IWindowManagerInternal) service).CreateToolWindowById(ToolWindowId.InstrumentManagerWindow);
    }

    /// <summary>
    /// Returns an ANSI copy of the instrument name, or null when the service is missing.
    /// </summary>
    internal static unsafe sbyte* SInstrumentManagerInternal_IOInstrGetInstrName()
    {
        IInstrumentManagerInternal service = (IInstrumentManagerInternal) ServiceManager.Instance.GetService(typeof (SInstrumentManagerInternal));
        if (service == null)
            return null;
        return MarshalAndCopyStringToAnsi(service.IOInstrGetInstrName());
    }

    /// <summary>
    /// Sets the VISA alias string.
    /// </summary>
    internal static unsafe void SInstrumentManagerInternal_IOInstrSetVisaAlias(sbyte* value)
    {
        IInstrumentManagerInternal service = (IInstrumentManagerInternal) ServiceManager.Instance.GetService(typeof (SInstrumentManagerInternal));
        if (service == null)
            return;
        service.IOInstrSetVisaAlias(new string(value));
    }

    /// <summary>
    /// Returns an ANSI copy of the VISA alias, or null when the service is missing.
    /// </summary>
    internal static unsafe sbyte* SInstrumentManagerInternal_IOInstrGetVisaAlias()
    {
        IInstrumentManagerInternal service = (IInstrumentManagerInternal) ServiceManager.Instance.GetService(typeof (SInstrumentManagerInternal));
        if (service == null)
            return null;
        return MarshalAndCopyStringToAnsi(service.IOInstrGetVisaAlias());
    }

    /// <summary>
    /// The board number is passed through as a plain int.
    /// </summary>
    internal static void SInstrumentManagerInternal_IOInstrSetBoardNumber(int value)
    {
        IInstrumentManagerInternal service = (IInstrumentManagerInternal) ServiceManager.Instance.GetService(typeof (SInstrumentManagerInternal));
        if (service == null)
            return;
        service.IOInstrSetBoardNumber(value);
    }

    /// <summary>
    /// Returns the board number, or -1 when the service is missing.
    /// </summary>
    internal static int SInstrumentManagerInternal_IOInstrGetBoardNumber()
    {
        IInstrumentManagerInternal service = (IInstrumentManagerInternal) ServiceManager.Instance.GetService(typeof (SInstrumentManagerInternal));
        return service == null ? -1 : service.IOInstrGetBoardNumber();
    }
}
