// Stand-in for VEE's watch window service: a tree of watched values per tree grid view; its nodes cross to native code as GCHandles.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Agilent.Vee.Ide.Services
{
    public interface IWatchWindowInternal
    {
        void DeleteAllValuesFromTreeView(int treeGridView);
        void DeleteRootNodeNamed(int treeGridView, string name);
        void DeleteNodesBynames(int treeGridView, string rootNodeName, string childNodeName);
        void HighlightItem(int treeGridView, string rootNodeName, string childNodeName);
        void TreeGridViewRefresh(int treeGridView);
        bool SetValueLimitsOfEnum(string[] values, int treeGridView);
        void DisableWhenRunning(int windowType);
        void ExpandNode(int treeGridView, IntPtr node);
        int GetNumberChildNodes(IntPtr node);
        void ModifyTreeNode(IntPtr node, string value, string type, bool readOnly);
        void ModifyTreeNodeName(IntPtr node, string name);
        void ModifyChildNodeValueByIndex(IntPtr node, string value, int index);
        void ModifyDotNetObject(int treeGridView, IntPtr node, ArrayList fields);
        void AddChildOfArray(IntPtr parent, string type, int arraySize, int[] dimensions, int dimension, bool readOnly, int dataType);
        bool NeedUpdateChildNode(IntPtr node);
        void SetNeedUpdateChildNodeFlag(IntPtr node, bool flag);
        void SetNodeIconType(IntPtr node, int iconType);
        void SetNodeDataType(IntPtr node, int dataType);
        void DeleteChildNodes(IntPtr node);
        void AddFakeChild(int treeGridView, IntPtr parent, int childCount);
        bool HasFakeChild(IntPtr node);
        void ClearFakeChildFlag(IntPtr node);
    }

    public class WatchNode
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string Type { get; set; }
        public bool ReadOnly { get; set; }
        public int IconType { get; set; }
        public int DataType { get; set; }
        public bool HasFakeChild { get; set; }
        public int FakeChildCount { get; set; }
        public bool NeedUpdate { get; set; } = true;
        public bool Expanded { get; set; }
        public bool Highlighted { get; set; }
        public List<WatchNode> Children { get; } = new List<WatchNode>();
    }

    // The host adds root nodes with AddRootNode, which answers the node's GCHandle as an IntPtr (native code frees it).
    public class WatchWindow : IWatchWindowInternal
    {
        public Dictionary<int, List<WatchNode>> Roots { get; } = new Dictionary<int, List<WatchNode>>();
        public Dictionary<int, string[]> EnumValueLimits { get; } = new Dictionary<int, string[]>();
        public Dictionary<int, int> RefreshCounts { get; } = new Dictionary<int, int>();
        public int DisabledWindowType { get; private set; } = -1;
        public IntPtr AddRootNode(int treeGridView, string name, string value, string type)
        {
            WatchNode node = new WatchNode { Name = name, Value = value, Type = type };
            RootsOf(treeGridView).Add(node);
            return GCHandle.ToIntPtr(GCHandle.Alloc(node));
        }
        public static WatchNode NodeOf(IntPtr handle) => (WatchNode)GCHandle.FromIntPtr(handle).Target;
        private List<WatchNode> RootsOf(int treeGridView)
        {
            if (!Roots.TryGetValue(treeGridView, out List<WatchNode> roots))
            {
                Roots[treeGridView] = roots = new List<WatchNode>();
            }
            return roots;
        }
        // The root named rootName, or its child named childName when that is not empty.
        private WatchNode Named(int treeGridView, string rootNodeName, string childNodeName)
        {
            WatchNode root = RootsOf(treeGridView).Find(n => n.Name == rootNodeName);
            return root == null || string.IsNullOrEmpty(childNodeName) ? root : root.Children.Find(n => n.Name == childNodeName);
        }
        public void DeleteAllValuesFromTreeView(int treeGridView) => RootsOf(treeGridView).Clear();
        public void DeleteRootNodeNamed(int treeGridView, string name) => RootsOf(treeGridView).RemoveAll(n => n.Name == name);
        // Deletes the child of the named root, or the root itself when childNodeName is empty.
        public void DeleteNodesBynames(int treeGridView, string rootNodeName, string childNodeName)
        {
            if (string.IsNullOrEmpty(childNodeName))
            {
                DeleteRootNodeNamed(treeGridView, rootNodeName);
            }
            else
            {
                Named(treeGridView, rootNodeName, null)?.Children.RemoveAll(n => n.Name == childNodeName);
            }
        }
        // Only the named node of the view stays highlighted.
        public void HighlightItem(int treeGridView, string rootNodeName, string childNodeName)
        {
            foreach (WatchNode root in RootsOf(treeGridView))
            {
                root.Highlighted = false;
                root.Children.ForEach(n => n.Highlighted = false);
            }
            WatchNode node = Named(treeGridView, rootNodeName, childNodeName);
            if (node != null)
            {
                node.Highlighted = true;
            }
        }
        public void TreeGridViewRefresh(int treeGridView) => RefreshCounts[treeGridView] = (RefreshCounts.TryGetValue(treeGridView, out int count) ? count : 0) + 1;
        public bool SetValueLimitsOfEnum(string[] values, int treeGridView)
        {
            EnumValueLimits[treeGridView] = values;
            return true;
        }
        public void DisableWhenRunning(int windowType) => DisabledWindowType = windowType;
        public void ExpandNode(int treeGridView, IntPtr node) => NodeOf(node).Expanded = true;
        public int GetNumberChildNodes(IntPtr node) => NodeOf(node).Children.Count;
        public void ModifyTreeNode(IntPtr handle, string value, string type, bool readOnly)
        {
            WatchNode node = NodeOf(handle);
            node.Value = value;
            node.Type = type;
            node.ReadOnly = readOnly;
        }
        public void ModifyTreeNodeName(IntPtr node, string name) => NodeOf(node).Name = name;
        public void ModifyChildNodeValueByIndex(IntPtr node, string value, int index) => NodeOf(node).Children[index].Value = value;
        // Replaces the node's children with the object's fields, each a string[3] { name, type, value } from vee2net.
        public void ModifyDotNetObject(int treeGridView, IntPtr handle, ArrayList fields)
        {
            WatchNode node = NodeOf(handle);
            node.Children.Clear();
            foreach (string[] field in fields ?? new ArrayList())
            {
                node.Children.Add(new WatchNode { Name = field[0], Type = field[1], Value = field[2] });
            }
        }
        // Appends arraySize elements named by index: "[i]" for one dimension, "[i,j,...]" (last index fastest) for more.
        public void AddChildOfArray(IntPtr parent, string type, int arraySize, int[] dimensions, int dimension, bool readOnly, int dataType)
        {
            WatchNode node = NodeOf(parent);
            for (int i = 0; i < arraySize; i++)
            {
                int[] index = new int[Math.Max(1, dimension)];
                for (int d = index.Length - 1, rest = i; d >= 0; d--)
                {
                    int size = dimension > 1 ? Math.Max(1, dimensions[d]) : arraySize;
                    index[d] = rest % size;
                    rest /= size;
                }
                node.Children.Add(new WatchNode { Name = "[" + string.Join(",", index) + "]", Type = type, ReadOnly = readOnly, DataType = dataType });
            }
        }
        public bool NeedUpdateChildNode(IntPtr node) => NodeOf(node).NeedUpdate;
        public void SetNeedUpdateChildNodeFlag(IntPtr node, bool flag) => NodeOf(node).NeedUpdate = flag;
        public void SetNodeIconType(IntPtr node, int iconType) => NodeOf(node).IconType = iconType;
        public void SetNodeDataType(IntPtr node, int dataType) => NodeOf(node).DataType = dataType;
        public void DeleteChildNodes(IntPtr node) => NodeOf(node).Children.Clear();
        // Marks the node as having childCount children not yet filled in.
        public void AddFakeChild(int treeGridView, IntPtr handle, int childCount)
        {
            WatchNode node = NodeOf(handle);
            node.HasFakeChild = true;
            node.FakeChildCount = childCount;
        }
        public bool HasFakeChild(IntPtr node) => NodeOf(node).HasFakeChild;
        public void ClearFakeChildFlag(IntPtr node) => NodeOf(node).HasFakeChild = false;
    }
}
