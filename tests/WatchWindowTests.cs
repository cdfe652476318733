/*
 * Tests the Module1 watch-window entry points, which take void* handles and act on the WatchWindow
 * registered in ServiceManager under SWatchWindowInternal. Each test first registers its own new
 * window. It then adds root nodes, whose IntPtr handles are passed to Module1 and resolved with
 * WatchWindow.NodeOf, and releases them with ReleaseWWGCHandlePointer. The tests cover tree edits,
 * array children and fake children, reading and writing CLR object fields by name or path, and the
 * default answers when no service is registered.
 */
using System;
using Agilent.Vee.Ide.Services;
using Agilent.Vee.ObjectModel;
using Agilent.Vee.Services;
using Xunit;
using static Module1;

public unsafe class WatchWindowTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test and calls Dispose after it, so strings and handles
    /// from n live for the whole of one test.
    /// </summary>
    readonly Native n = new Native();

    public void Dispose() => n.Dispose();

    public enum Level { Low, High }

    /// <summary>
    /// Fields in declaration order; Id is readonly so writes to it can be refused, and Next gives a
    /// nested object for path lookups.
    /// </summary>
    public class Probe
    {
        public int Count = 2;
        public Level Level;
        public readonly string Id = "p1";
        public Probe Next;
    }

    static WatchWindow Register()
    {
        WatchWindow ww = new WatchWindow();
        ServiceManager.Instance.AddService(typeof(SWatchWindowInternal), ww);
        return ww;
    }

    [Fact]
    public void NodesModifiedExpandedHighlightedAndDeleted()
    {
        WatchWindow ww = Register();
        // Window type 1 gets a root node; its handle stands for the node in every call below.
        IntPtr handle = ww.AddRootNode(1, "x", "0", "Int32");
        void* x = handle.ToPointer();
        WatchNode node = WatchWindow.NodeOf(handle);
        WatchWindowModifyTreeNode(x, n.Str("[2x3]"), n.Str("Real64 Array"), true);
        WatchWindowModifyTreeNodeName(x, n.Str("arr"));
        Assert.True(node.Name == "arr" && node.Value == "[2x3]" && node.Type == "Real64 Array" && node.ReadOnly);

        int* dims = stackalloc int[] { 2, 3 };
        // Six elements of a rank-2 array with dims 2x3 are named by row-major index, so child 5 is
        // [1,2] because 5 = 1*3 + 2.
        WatchWindowAddChildOfArray(x, n.Str("Real64"), 6, dims, 2, true, 7);
        Assert.Equal(6, WatchWindowGetNumberChildNodes(x));
        Assert.Equal("[1,2]", node.Children[5].Name);
        WatchWindowModifyChildNodeValueByIndex(x, n.Str("3.5"), 5);
        Assert.Equal("3.5", node.Children[5].Value);

        WatchWindowTreeViewExpandNode(1, x);
        // Item [0,1] is child 1 (0*3 + 1), which the assertion below checks as Highlighted.
        WatchWindowHighLightItem(1, n.Str("arr"), n.Str("[0,1]"));
        WatchWindowSetNodeIconType(x, 2);
        WatchWindowSetNodeDataType(x, 8);
        Assert.True(node.Expanded && node.Children[1].Highlighted && node.IconType == 2 && node.DataType == 8);

        // A new node starts out needing a child update until the flag is cleared.
        Assert.True(WatchWindowNeedUpdateChildNode(x));
        WatchWindowSetNeedUpdateChildNodeFlag(x, false);
        Assert.False(WatchWindowNeedUpdateChildNode(x));

        // Deleting "[0,0]" by name leaves five of the six children.
        WatchWindowDeleteNodesByNames(1, n.Str("arr"), n.Str("[0,0]"));
        Assert.Equal(5, WatchWindowGetNumberChildNodes(x));
        WatchWindowDeleteChildNodes(x);
        Assert.Equal(0, WatchWindowGetNumberChildNodes(x));
        WatchWindowAddFakeChild(1, x, 4);
        Assert.True(WatchWindowHasFakeChild(x) && node.FakeChildCount == 4);
        WatchWindowClearFakeChildFlag(x);
        Assert.False(WatchWindowHasFakeChild(x));

        WatchWindowTreeGridViewRefresh(1);
        WatchWindowDisableWhenRunning(2);
        // Refreshes are counted per window type, and the disabled type is stored.
        Assert.True(ww.RefreshCounts[1] == 1 && ww.DisabledWindowType == 2);
        WatchWindowTreeGridViewDeleteRootNodeNamed(1, n.Str("arr"));
        Assert.Empty(ww.Roots[1]);
        // The handle is released only after the node has left the tree, since the calls above
        // still used it.
        ReleaseWWGCHandlePointer(x);

        // Window 2 gets a root whose handle is released at once; deleting all values must still
        // empty that window's list.
        ReleaseWWGCHandlePointer(ww.AddRootNode(2, "y", "1", "Int32").ToPointer());
        WatchWindowDeleteAllValuesFromTreeView(2);
        Assert.Empty(ww.Roots[2]);
    }

    [Fact]
    public void DotNetObjectFieldsEnumLimitsAndValues()
    {
        WatchWindow ww = Register();
        Probe probe = new Probe { Next = new Probe { Count = 9 } };
        void* obj = n.Handle(probe);
        IntPtr handle = ww.AddRootNode(1, "probe", "", "Probe");
        // The object's fields become child nodes in declaration order, each typed with its full
        // CLR type name and valued with its text.
        WatchWindowModifyDotNetObject(1, handle.ToPointer(), obj);
        WatchNode count = WatchWindow.NodeOf(handle).Children[0];
        Assert.Equal(new[] { "Count", "Level", "Id", "Next" }, WatchWindow.NodeOf(handle).Children.ConvertAll(c => c.Name));
        Assert.True(count.Type == "System.Int32" && count.Value == "2");
        ReleaseWWGCHandlePointer(handle.ToPointer());

        // Return codes: 1 when the field is set, 0 for the readonly Id, -1 when the text does not
        // parse; enum values parse by member name.
        Assert.Equal(1, WatchWindowSetValueToDotNetObject(obj, n.Str("Count"), n.Str("7")));
        Assert.Equal(7, probe.Count);
        Assert.Equal(0, WatchWindowSetValueToDotNetObject(obj, n.Str("Id"), n.Str("p2")));
        Assert.Equal(-1, WatchWindowSetValueToDotNetObject(obj, n.Str("Count"), n.Str("many")));
        Assert.Equal(1, WatchWindowSetValueToDotNetObject(obj, n.Str("Level"), n.Str("High")));
        Assert.Equal(Level.High, probe.Level);

        // Enum member names are stored under the key 3 given here, and a non-enum field returns
        // false.
        Assert.True(WatchWindowSetValueLimitsOfEnum(obj, n.Str("Level"), 3));
        Assert.Equal(new[] { "Low", "High" }, ww.EnumValueLimits[3]);
        Assert.False(WatchWindowSetValueLimitsOfEnum(obj, n.Str("Count"), 4));

        // The path is split on the given "/" separator, so Next/Count reads probe.Next.Count, 9; a
        // missing member gives null.
        Assert.Equal("9", Native.Take(WatchWindowGetValueOfDotNetObject(obj, n.Str("Next/Count"), n.Str("/"))));
        Assert.True(WatchWindowGetValueOfDotNetObject(obj, n.Str("Next/None"), n.Str("/")) == null);
    }

    [Fact]
    public void NoServiceAnswers()
    {
        // With a null service every query falls back to a default (true, false, 0, false) and the
        // modify call returns without throwing.
        ServiceManager.Instance.AddService(typeof(SWatchWindowInternal), null);
        void* obj = n.Handle(new Probe());
        Assert.True(WatchWindowNeedUpdateChildNode(obj));
        Assert.False(WatchWindowHasFakeChild(obj));
        Assert.Equal(0, WatchWindowGetNumberChildNodes(obj));
        Assert.False(WatchWindowSetValueLimitsOfEnum(obj, n.Str("Level"), 1));
        WatchWindowModifyDotNetObject(1, obj, obj);
    }
}
