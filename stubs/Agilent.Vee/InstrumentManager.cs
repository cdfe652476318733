// Stand-in for VEE's instrument manager service: its instrument tree, property dialogs' fields and dialogs (recorded, answering their default).
using System;
using System.Collections.Generic;
using System.Text;
using Agilent.Vee.Services;

namespace Agilent.Vee.Ide.Services
{
    public class InstrumentManagerDataInfo
    {
        public IntPtr Handle { get; set; }
        public string Name { get; set; }
        public int ImageIndex { get; set; }
        public IntPtr Parameter { get; set; }
    }

    public interface IInstrumentManagerInternal
    {
        IntPtr IOInsertItem(string name, IntPtr parameter, IntPtr parent, int imageIndex);
        IntPtr IOGetChildItem(IntPtr parent);
        IntPtr IOGetNextSiblingItem(IntPtr item);
        IntPtr IOGetPrevSiblingItem(IntPtr item);
        IntPtr IOGetParentItem(IntPtr item);
        void IODeleteItem(IntPtr item);
        void IOSelectItem(IntPtr item);
        InstrumentManagerDataInfo IOGetSelectedItem();
        void IOGetItem(IntPtr item, InstrumentManagerDataInfo info);
        void IOSetItem(string name, IntPtr parameter, IntPtr item, int imageIndex);
        void IOClearTreeView();
        string IOPrintTreeView();
        void IOEnableButton(int button, bool enable);
        bool IOShowAutoConfig(bool checkIDN, bool multiDetect);
        bool IOGetAutoConfigCheckIDNResult();
        bool IOGetAutoConfigMultiDetectResult();
        void IOInterfaceSelectDisableSelection();
        int IOInterfaceSelectShowDialog();
        void IOInterfaceSelectInitialBusTypeValue(int value);
        void IOInterfaceSelectAddBusType(string type, int value);
        void IOInterfaceEditAddBusType(string type, int value);
        bool IOInterfaceEditIsEdited();
        int IOInterfaceEditGetBusType();
        int IOInterfaceEditGetBoardNumber();
        void IOInterfaceEditSetBoardNumber(int value);
        string IOInterfaceEditGetGateway();
        void IOInterfaceEditSetGateway(string value);
        void IOInstrPropDisable();
        bool IOInstrPropEditDlg();
        void IOInstrAddBusType(string type, int value);
        int IOInstrGetBusTypeValue();
        void IOInstrInitialBusType(int value);
        void IOInstrSetSiclAddress(int value);
        int IOInstrGetSiclAddress();
        void IOInstrSetSiclAddrSample(string value);
        void IOInstrSetGateway(string value);
        string IOInstrGetGateway();
        void IOInstrAddGateway(string value);
        void IOInstrSetGatewaySelection(string value);
        string IOInstrGetGatewaySelection();
        bool IOInstrShowGatewaySelectionDialog();
        void IOInstrSetVisaAddress(string value);
        string IOInstrGetVisaAddress();
        void IOInstrSetVisaAddrSample(string value);
        void IOInstrSetVisaAlias(string value);
        string IOInstrGetVisaAlias();
        void IOInstrAddNidaqDriverType(string type, int value);
        void IOInstrSetNidaqDriverType(int value);
        int IOInstrGetNidaqDriverType();
        string IOInstrGetNidaqDriverTypeString();
        void IOInstrSetNidaqAddress(string value);
        string IOInstrGetNidaqAddress();
        void IOInstrSetNidaqDesc(string value);
        string IOInstrGetNidaqDesc();
        void IOInstrSetNidaqLiveMode(bool value);
        bool IOInstrGetNidaqLiveMode();
        void IOInstrSetDeviceView(bool value);
        void IOInstrSetInstrName(string value);
        string IOInstrGetInstrName();
        void IOInstrAddInstrName(string value);
        void IOInstrClearDeviceListView();
        void IOInstrSetBoardNumber(int value);
        int IOInstrGetBoardNumber();
        void IOInstrEnableFieldControl(int control, bool enable);
        void IOCloseInstrumentManager(bool exitVee);
        void IOSaveSettings();
        void IOShowDragDropContextMenu();
        int RaiseShowMessageBoxEvent(string message, string title, int buttons, int icon, int defaultButton);
    }

    // Tree items get handles 1, 2, 3...; IntPtr.Zero is the root. Dialogs, close, save and menu requests are logged in Calls.
    public class InstrumentManager : CallRecorder, IInstrumentManagerInternal
    {
        private sealed class Item : InstrumentManagerDataInfo
        {
            public Item Parent;
            public List<Item> Children = new List<Item>();
        }
        private readonly Item root = new Item();
        private readonly Dictionary<IntPtr, Item> items = new Dictionary<IntPtr, Item>();
        private Item selected;
        private long lastHandle;
        public Dictionary<int, bool> EnabledButtons { get; } = new Dictionary<int, bool>();
        public Dictionary<int, bool> EnabledFields { get; } = new Dictionary<int, bool>();
        public List<KeyValuePair<string, int>> InterfaceSelectBusTypes { get; } = new List<KeyValuePair<string, int>>();
        public List<KeyValuePair<string, int>> InterfaceEditBusTypes { get; } = new List<KeyValuePair<string, int>>();
        public List<KeyValuePair<string, int>> BusTypes { get; } = new List<KeyValuePair<string, int>>();
        public List<KeyValuePair<string, int>> NidaqDriverTypes { get; } = new List<KeyValuePair<string, int>>();
        public List<string> Gateways { get; } = new List<string>();
        public List<string> InstrNames { get; } = new List<string>();
        public bool AutoConfigCheckIDN { get; private set; }
        public bool AutoConfigMultiDetect { get; private set; }
        public bool InterfaceSelectEnabled { get; private set; } = true;
        public int InterfaceSelectBusType { get; private set; }
        public bool InterfaceEditIsEdited { get; set; }
        public int InterfaceEditBusType { get; set; }
        public int InterfaceEditBoardNumber { get; private set; }
        public string InterfaceEditGateway { get; private set; }
        public bool PropertiesDisabled { get; private set; }
        public int BusType { get; private set; }
        public int SiclAddress { get; private set; }
        public string SiclAddrSample { get; private set; }
        public string Gateway { get; private set; }
        public string GatewaySelection { get; private set; }
        public string VisaAddress { get; private set; }
        public string VisaAddrSample { get; private set; }
        public string VisaAlias { get; private set; }
        public int NidaqDriverType { get; private set; }
        public string NidaqAddress { get; private set; }
        public string NidaqDesc { get; private set; }
        public bool NidaqLiveMode { get; private set; }
        public bool DeviceView { get; private set; }
        public string InstrName { get; private set; }
        public int BoardNumber { get; private set; }
        public event EventHandler<ServiceCall> ShowMessageBox;

        private Item Find(IntPtr handle, Item ifZero = null) => handle == IntPtr.Zero ? ifZero : items.TryGetValue(handle, out Item item) ? item : null;
        private static InstrumentManagerDataInfo Fill(InstrumentManagerDataInfo from, InstrumentManagerDataInfo to)
        {
            to.Handle = from.Handle;
            to.Name = from.Name;
            to.ImageIndex = from.ImageIndex;
            to.Parameter = from.Parameter;
            return to;
        }
        // Answers IntPtr.Zero for an unknown parent.
        public IntPtr IOInsertItem(string name, IntPtr parameter, IntPtr parent, int imageIndex)
        {
            Item under = Find(parent, root);
            if (under == null)
            {
                return IntPtr.Zero;
            }
            Item item = new Item { Handle = new IntPtr(++lastHandle), Name = name, Parameter = parameter, ImageIndex = imageIndex, Parent = under };
            under.Children.Add(item);
            items[item.Handle] = item;
            return item.Handle;
        }
        public IntPtr IOGetChildItem(IntPtr parent)
        {
            Item item = Find(parent, root);
            return item != null && item.Children.Count > 0 ? item.Children[0].Handle : IntPtr.Zero;
        }
        public IntPtr IOGetNextSiblingItem(IntPtr item) => Sibling(item, 1);
        public IntPtr IOGetPrevSiblingItem(IntPtr item) => Sibling(item, -1);
        private IntPtr Sibling(IntPtr handle, int step)
        {
            Item item = Find(handle);
            int index = item == null ? -1 : item.Parent.Children.IndexOf(item) + step;
            return item != null && index >= 0 && index < item.Parent.Children.Count ? item.Parent.Children[index].Handle : IntPtr.Zero;
        }
        public IntPtr IOGetParentItem(IntPtr item) => Find(item)?.Parent.Handle ?? IntPtr.Zero;
        // Deletes the item with its children.
        public void IODeleteItem(IntPtr handle)
        {
            Item item = Find(handle);
            if (item != null)
            {
                item.Parent.Children.Remove(item);
                Forget(item);
            }
        }
        private void Forget(Item item)
        {
            items.Remove(item.Handle);
            if (selected == item)
            {
                selected = null;
            }
            item.Children.ForEach(Forget);
        }
        public void IOClearTreeView()
        {
            root.Children.Clear();
            items.Clear();
            selected = null;
        }
        public void IOSelectItem(IntPtr item) => selected = Find(item);
        public InstrumentManagerDataInfo IOGetSelectedItem() => selected == null ? null : Fill(selected, new InstrumentManagerDataInfo());
        public void IOGetItem(IntPtr handle, InstrumentManagerDataInfo info)
        {
            Item item = Find(handle);
            if (item != null)
            {
                Fill(item, info);
            }
        }
        public void IOSetItem(string name, IntPtr parameter, IntPtr handle, int imageIndex)
        {
            Item item = Find(handle);
            if (item != null)
            {
                item.Name = name;
                item.Parameter = parameter;
                item.ImageIndex = imageIndex;
            }
        }
        // One line per item, indented two spaces per level.
        public string IOPrintTreeView()
        {
            StringBuilder text = new StringBuilder();
            Print(root, -1, text);
            return text.ToString();
        }
        private static void Print(Item item, int depth, StringBuilder text)
        {
            if (depth >= 0)
            {
                text.Append(' ', 2 * depth).Append(item.Name).Append('\n');
            }
            item.Children.ForEach(child => Print(child, depth + 1, text));
        }
        public void IOEnableButton(int button, bool enable) => EnabledButtons[button] = enable;
        public void IOInstrEnableFieldControl(int control, bool enable) => EnabledFields[control] = enable;
        public bool IOShowAutoConfig(bool checkIDN, bool multiDetect)
        {
            AutoConfigCheckIDN = checkIDN;
            AutoConfigMultiDetect = multiDetect;
            return (bool)Record(null, new object[] { checkIDN, multiDetect }, true).Answer;
        }
        public bool IOGetAutoConfigCheckIDNResult() => AutoConfigCheckIDN;
        public bool IOGetAutoConfigMultiDetectResult() => AutoConfigMultiDetect;
        public void IOInterfaceSelectDisableSelection() => InterfaceSelectEnabled = false;
        public int IOInterfaceSelectShowDialog() => (int)Record(null, null, InterfaceSelectBusType).Answer;
        public void IOInterfaceSelectInitialBusTypeValue(int value) => InterfaceSelectBusType = value;
        public void IOInterfaceSelectAddBusType(string type, int value) => InterfaceSelectBusTypes.Add(new KeyValuePair<string, int>(type, value));
        public void IOInterfaceEditAddBusType(string type, int value) => InterfaceEditBusTypes.Add(new KeyValuePair<string, int>(type, value));
        public bool IOInterfaceEditIsEdited() => InterfaceEditIsEdited;
        public int IOInterfaceEditGetBusType() => InterfaceEditBusType;
        public int IOInterfaceEditGetBoardNumber() => InterfaceEditBoardNumber;
        public void IOInterfaceEditSetBoardNumber(int value) => InterfaceEditBoardNumber = value;
        public string IOInterfaceEditGetGateway() => InterfaceEditGateway;
        public void IOInterfaceEditSetGateway(string value) => InterfaceEditGateway = value;
        public void IOInstrPropDisable() => PropertiesDisabled = true;
        public bool IOInstrPropEditDlg() => (bool)Record(null, null, true).Answer;
        public void IOInstrAddBusType(string type, int value) => BusTypes.Add(new KeyValuePair<string, int>(type, value));
        public int IOInstrGetBusTypeValue() => BusType;
        public void IOInstrInitialBusType(int value) => BusType = value;
        public void IOInstrSetSiclAddress(int value) => SiclAddress = value;
        public int IOInstrGetSiclAddress() => SiclAddress;
        public void IOInstrSetSiclAddrSample(string value) => SiclAddrSample = value;
        public void IOInstrSetGateway(string value) => Gateway = value;
        public string IOInstrGetGateway() => Gateway;
        public void IOInstrAddGateway(string value) => Gateways.Add(value);
        public void IOInstrSetGatewaySelection(string value) => GatewaySelection = value;
        public string IOInstrGetGatewaySelection() => GatewaySelection;
        public bool IOInstrShowGatewaySelectionDialog() => (bool)Record(null, null, true).Answer;
        public void IOInstrSetVisaAddress(string value) => VisaAddress = value;
        public string IOInstrGetVisaAddress() => VisaAddress;
        public void IOInstrSetVisaAddrSample(string value) => VisaAddrSample = value;
        public void IOInstrSetVisaAlias(string value) => VisaAlias = value;
        public string IOInstrGetVisaAlias() => VisaAlias;
        public void IOInstrAddNidaqDriverType(string type, int value) => NidaqDriverTypes.Add(new KeyValuePair<string, int>(type, value));
        public void IOInstrSetNidaqDriverType(int value) => NidaqDriverType = value;
        public int IOInstrGetNidaqDriverType() => NidaqDriverType;
        // The name added for the current driver type value, null if none.
        public string IOInstrGetNidaqDriverTypeString() => NidaqDriverTypes.Find(t => t.Value == NidaqDriverType).Key;
        public void IOInstrSetNidaqAddress(string value) => NidaqAddress = value;
        public string IOInstrGetNidaqAddress() => NidaqAddress;
        public void IOInstrSetNidaqDesc(string value) => NidaqDesc = value;
        public string IOInstrGetNidaqDesc() => NidaqDesc;
        public void IOInstrSetNidaqLiveMode(bool value) => NidaqLiveMode = value;
        public bool IOInstrGetNidaqLiveMode() => NidaqLiveMode;
        public void IOInstrSetDeviceView(bool value) => DeviceView = value;
        public void IOInstrSetInstrName(string value) => InstrName = value;
        public string IOInstrGetInstrName() => InstrName;
        public void IOInstrAddInstrName(string value) => InstrNames.Add(value);
        public void IOInstrClearDeviceListView() => InstrNames.Clear();
        public void IOInstrSetBoardNumber(int value) => BoardNumber = value;
        public int IOInstrGetBoardNumber() => BoardNumber;
        public void IOCloseInstrumentManager(bool exitVee) => Record(null, new object[] { exitVee });
        public void IOSaveSettings() => Record(null);
        public void IOShowDragDropContextMenu() => Record(null);
        public int RaiseShowMessageBoxEvent(string message, string title, int buttons, int icon, int defaultButton) => ShowMessage(ShowMessageBox, message, title, buttons, icon, defaultButton);
    }
}
