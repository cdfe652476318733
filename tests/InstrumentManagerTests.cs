/*
 * Exercises the instrument manager entry points that arrive through Module1 and reach an
 * InstrumentManager only through its ServiceManager registration. Each test registers a fresh
 * manager and drives it with raw pointers and native strings from a per-test Native pool. It then
 * checks the results either through the exported getters or through the manager's own recording
 * properties. The last test registers null services to pin down the fallback value each entry
 * point returns when nothing is registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Agilent.Vee.Ide.Services;
using Agilent.Vee.Ide.ToolWindows;
using Agilent.Vee.ObjectModel;
using Agilent.Vee.Services;
using Xunit;
using static Module1;

public unsafe class InstrumentManagerTests : IDisposable
{
    /// <summary>
    /// One native string pool per test instance; xunit creates a new instance for each test and
    /// calls Dispose after it, so strings from n.Str are used only within that test.
    /// </summary>
    readonly Native n = new Native();

    public void Dispose() => n.Dispose();

    /// <summary>
    /// Takes IntPtr instead of sbyte* so it can be passed to Select over the IntPtr array in the
    /// field test, because pointer types can't be generic type arguments.
    /// </summary>
    static string Take(IntPtr text) => Native.Take((sbyte*)text);

    /// <summary>
    /// The Module1 functions find the manager only through this service entry, so every test that
    /// expects a live manager calls this first; the returned instance is what the test inspects.
    /// </summary>
    static InstrumentManager Register()
    {
        InstrumentManager im = new InstrumentManager();
        ServiceManager.Instance.AddService(typeof(SInstrumentManagerInternal), im);
        return im;
    }

    [Fact]
    public void TreeItemsInsertedWalkedReadSelectedPrintedAndDeleted()
    {
        Register();
        // Arguments are text, item param, parent and image index; the params 7 to 10 are only tags
        // that the test compares back later. A null parent makes GPIB0 a root item.
        void* bus = SInstrumentManagerInternal_IOInsertItem(n.Str("GPIB0"), (void*)7, null, 1);
        void* dmm = SInstrumentManagerInternal_IOInsertItem(n.Str("dmm"), (void*)8, bus, 2);
        void* scope = SInstrumentManagerInternal_IOInsertItem(n.Str("scope"), (void*)9, bus, 3);
        // Children keep insertion order: dmm, inserted first, is the first child, and scope is its
        // next sibling.
        Assert.True(SInstrumentManagerInternal_IOGetChildItem(bus) == dmm);
        Assert.True(SInstrumentManagerInternal_IOGetNextSiblingItem(dmm) == scope);
        Assert.True(SInstrumentManagerInternal_IOGetPrevSiblingItem(scope) == dmm);
        Assert.True(SInstrumentManagerInternal_IOGetParentItem(scope) == bus);

        // IOSetItem overwrites the text, param and image of scope in place, so the same handle now
        // reads back as counter with image 4 and param 10.
        SInstrumentManagerInternal_IOSetItem(n.Str("counter"), (void*)10, scope, 4);
        VTV_ITEM item;
        Assert.True(SInstrumentManagerInternal_IOGetItem(scope, &item));
        Assert.Equal("counter", Native.Take((sbyte*)item.pszText));
        Assert.Equal(4, item.iImage);
        Assert.True(item.pParam == (void*)10);

        // Nothing is selected until IOSelectItem runs.
        Assert.True(SInstrumentManagerInternal_IOGetSelectedItem() == null);
        SInstrumentManagerInternal_IOSelectItem(dmm);
        // The selection comes back as a newly allocated VTV_ITEM copy, which the caller owns and
        // releases with free.
        VTV_ITEM* selected = (VTV_ITEM*)SInstrumentManagerInternal_IOGetSelectedItem();
        Assert.True(selected->hItem == dmm && selected->pParam == (void*)8 && selected->iImage == 2);
        Assert.Equal("dmm", Native.Take((sbyte*)selected->pszText));
        free(selected);

        // The printout has one item per line, with each child indented two spaces under its
        // parent; scope appears under its new text, counter.
        Assert.Equal("GPIB0\n  dmm\n  counter\n", Native.Take(SInstrumentManagerInternal_IOPrintTreeView()));
        // Deleting the first child makes its sibling the first child.
        SInstrumentManagerInternal_IODeleteItem(dmm);
        Assert.True(SInstrumentManagerInternal_IOGetChildItem(bus) == scope);
        SInstrumentManagerInternal_IOClearTreeView();
        // After clearing, asking for the first child of a null parent returns the first root item,
        // and there is none.
        Assert.True(SInstrumentManagerInternal_IOGetChildItem(null) == null);
    }

    [Fact]
    public void InstrumentAndInterfaceFieldsSetAndReadBack()
    {
        // Some values are read back through exported getters and others straight from the
        // manager's properties, so both paths are shown to share state.
        InstrumentManager im = Register();
        SInstrumentManagerInternal_IOInstrAddBusType(n.Str("GPIB"), 1);
        SInstrumentManagerInternal_IOInstrInitialBusType(1);
        SInstrumentManagerInternal_IOInstrSetSiclAddress(722);
        SInstrumentManagerInternal_IOInstrSetSiclAddrSample(n.Str("hpib7,22"));
        SInstrumentManagerInternal_IOInstrSetBoardNumber(7);
        SInstrumentManagerInternal_IOInstrAddGateway(n.Str("This host"));
        SInstrumentManagerInternal_IOInstrSetGateway(n.Str("lan[gw1]"));
        SInstrumentManagerInternal_IOInstrSetGatewaySelection(n.Str("This host"));
        SInstrumentManagerInternal_IOInstrSetVisaAddress(n.Str("GPIB0::22::INSTR"));
        SInstrumentManagerInternal_IOInstrSetVisaAddrSample(n.Str("GPIB0::n::INSTR"));
        SInstrumentManagerInternal_IOInstrSetVisaAlias(n.Str("myDmm"));
        SInstrumentManagerInternal_IOInstrAddNidaqDriverType(n.Str("DAQmx"), 3);
        SInstrumentManagerInternal_IOInstrSetNidaqDriverType(3);
        SInstrumentManagerInternal_IOInstrSetNidaqAddress(n.Str("Dev1"));
        SInstrumentManagerInternal_IOInstrSetNidaqDesc(n.Str("PCI-6221"));
        SInstrumentManagerInternal_IOInstrSetNidaqLiveMode(true);
        SInstrumentManagerInternal_IOInstrSetDeviceView(true);
        // Adding a name to the list and setting the current name are independent: the list keeps
        // dmm while the getter returns dmm2.
        SInstrumentManagerInternal_IOInstrAddInstrName(n.Str("dmm"));
        SInstrumentManagerInternal_IOInstrSetInstrName(n.Str("dmm2"));

        Assert.Equal(new[] { new KeyValuePair<string, int>("GPIB", 1) }, im.BusTypes);
        Assert.Equal(new[] { 1, 722, 7, 3 }, new[] { SInstrumentManagerInternal_IOInstrGetBusTypeValue(), SInstrumentManagerInternal_IOInstrGetSiclAddress(),
            SInstrumentManagerInternal_IOInstrGetBoardNumber(), SInstrumentManagerInternal_IOInstrGetNidaqDriverType() });
        // Each getter returns a native char pointer; casting to IntPtr lets them share one array
        // that Take converts to strings in order.
        Assert.Equal(new[] { "lan[gw1]", "This host", "GPIB0::22::INSTR", "myDmm", "DAQmx", "Dev1", "PCI-6221", "dmm2" }, new[] {
            (IntPtr)SInstrumentManagerInternal_IOInstrGetGateway(), (IntPtr)SInstrumentManagerInternal_IOInstrGetGatewaySelection(),
            (IntPtr)SInstrumentManagerInternal_IOInstrGetVisaAddress(), (IntPtr)SInstrumentManagerInternal_IOInstrGetVisaAlias(),
            (IntPtr)SInstrumentManagerInternal_IOInstrGetNidaqDriverTypeString(), (IntPtr)SInstrumentManagerInternal_IOInstrGetNidaqAddress(),
            (IntPtr)SInstrumentManagerInternal_IOInstrGetNidaqDesc(), (IntPtr)SInstrumentManagerInternal_IOInstrGetInstrName() }.Select(Take));
        Assert.True(im.SiclAddrSample == "hpib7,22" && im.VisaAddrSample == "GPIB0::n::INSTR" && im.Gateways.Single() == "This host");
        Assert.True(SInstrumentManagerInternal_IOInstrGetNidaqLiveMode() && im.DeviceView && im.InstrNames.Single() == "dmm");
        // Clearing the device list view empties the InstrNames list.
        SInstrumentManagerInternal_IOInstrClearDeviceListView();
        Assert.Empty(im.InstrNames);

        SInstrumentManagerInternal_IOInterfaceEditAddBusType(n.Str("LAN"), 4);
        SInstrumentManagerInternal_IOInterfaceEditSetBoardNumber(3);
        SInstrumentManagerInternal_IOInterfaceEditSetGateway(n.Str("gw2"));
        // The edited flag and bus type are set on the manager directly, then read through the
        // exported functions, which answer from the same state.
        im.InterfaceEditIsEdited = true;
        im.InterfaceEditBusType = 4;
        Assert.Equal(new[] { new KeyValuePair<string, int>("LAN", 4) }, im.InterfaceEditBusTypes);
        Assert.True(SInstrumentManagerInternal_IOInterfaceEditIsEdited());
        Assert.Equal(new[] { 4, 3 }, new[] { SInstrumentManagerInternal_IOInterfaceEditGetBusType(), SInstrumentManagerInternal_IOInterfaceEditGetBoardNumber() });
        Assert.Equal("gw2", Native.Take(SInstrumentManagerInternal_IOInterfaceEditGetGateway()));
    }

    [Fact]
    public void ButtonsAndDialogs()
    {
        InstrumentManager im = Register();
        // CreateToolWindow also needs a window manager service, where the new tool window gets
        // recorded.
        WindowManager windows = new WindowManager();
        ServiceManager.Instance.AddService(typeof(SWindowManager), windows);
        SInstrumentManagerInternal_CreateToolWindow();
        Assert.True(windows.ToolWindows.Contains(ToolWindowId.InstrumentManagerWindow));

        // Button 2 and field 5 are indices into the manager's enabled maps.
        SInstrumentManagerInternal_IOEnableButton(2, false);
        SInstrumentManagerInternal_IOInstrEnableFieldControl(5, true);
        Assert.False(im.EnabledButtons[2]);
        Assert.True(im.EnabledFields[5]);

        // Showing the auto-config dialog returns true, and the two flags passed in come back as
        // passed through the check-IDN and multi-detect result getters.
        Assert.True(SInstrumentManagerInternal_RaiseShowAutoConfig(true, false));
        Assert.True(SInstrumentManagerInternal_IOGetAutoConfigCheckIDNResult());
        Assert.False(SInstrumentManagerInternal_IOGetAutoConfigMultiDetectResult());

        SInstrumentManagerInternal_RaiseIOIntAddBusTypeEvent(n.Str("USB"), 6);
        SInstrumentManagerInternal_IOSelectInterfaceInitialBusTypeValue(6);
        SInstrumentManagerInternal_IOSelectInterfaceDisableSelection();
        Assert.Equal(new[] { new KeyValuePair<string, int>("USB", 6) }, im.InterfaceSelectBusTypes);
        // ShowDialog returns the initial bus type value set above, 6.
        Assert.Equal(6, SInstrumentManagerInternal_IOSelectInterfaceShowDialog());
        Assert.False(im.InterfaceSelectEnabled);

        SInstrumentManagerInternal_IOInstrPropDisable();
        Assert.True(im.PropertiesDisabled);
        Assert.True(SInstrumentManagerInternal_IOInstrPropEditDlg());
        Assert.True(SInstrumentManagerInternal_IOInstrShowGatewaySelectionDialog());
        // Calls without a result are only recorded; the manager's call log shows each one ran once
        // and that the close call kept its argument.
        SDockableInstrumentManagerInternal_IOSaveSettings();
        SInstrumentManagerInternal_IOShowDragDropContextMenu();
        SDockableInstrumentManagerInternal_IOCloseInstrumentManager(true);
        Assert.Equal(1, im.CountOf("IOSaveSettings"));
        Assert.Equal(1, im.CountOf("IOShowDragDropContextMenu"));
        Assert.Equal(true, im.Calls.Find(c => c.Name == "IOCloseInstrumentManager").Args[0]);
    }

    [Fact]
    public void NoServiceAnswers()
    {
        VTV_ITEM item;
        // With null services, every entry point must still return without throwing and give a
        // fallback result.
        ServiceManager.Instance.AddService(typeof(SInstrumentManagerInternal), null);
        ServiceManager.Instance.AddService(typeof(SWindowManager), null);
        // Pre-filled so that the assert below proves IOGetItem clears pszText instead of leaving
        // the stale pointer.
        item.pszText = n.Str("stale");
        Assert.False(SInstrumentManagerInternal_IOGetItem(null, &item));
        Assert.True(item.pszText == null);
        Assert.True(SInstrumentManagerInternal_IOInsertItem(n.Str("x"), null, null, 0) == null);
        Assert.True(SInstrumentManagerInternal_IOGetSelectedItem() == null);
        Assert.True(SInstrumentManagerInternal_IOPrintTreeView() == null);
        // The fallbacks are false, null or -1, depending on the return type.
        Assert.Equal(-1, SInstrumentManagerInternal_IOInstrGetSiclAddress());
        Assert.False(SInstrumentManagerInternal_RaiseShowAutoConfig(true, true));
        SInstrumentManagerInternal_CreateToolWindow();
    }
}
