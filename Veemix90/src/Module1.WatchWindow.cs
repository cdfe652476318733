/*
 * Static entry points that unmanaged code calls to drive the watch window. Most of them look up
 * the IWatchWindowInternal service from ServiceManager on each call. They turn sbyte* text into
 * managed strings and void* node pointers into IntPtr, then forward to the matching service
 * method. When the service is not registered, they do nothing or return a fixed default. The
 * members that deal with .NET objects also go through the AssemblyReflector taken from the global
 * Vee2NetWrapper, and two members only raise view commands through the command bar manager.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Agilent.Vee.Vee2NetInterop;

using Agilent.Vee.ObjectModel;

using Agilent.Vee.Ide;
using Agilent.Vee.Ide.Services;


using System.Diagnostics.CodeAnalysis;

using Agilent.Vee.Services;



internal partial class Module1
{
    /// <summary>
    /// Sets the value of the child at index under the given tree node. The node pointer is passed
    /// through unchanged as an IntPtr, and the service decides what it refers to.
    /// </summary>
    unsafe static internal void WatchWindowModifyChildNodeValueByIndex(void* aTreeNode, sbyte* newValue, int index)
    {
        IWatchWindowInternal internalInstance = null;
        internalInstance = (IWatchWindowInternal)ServiceManager.Instance.GetService(typeof(SWatchWindowInternal));

        if (internalInstance != null)
        {
            IntPtr treeNode = (IntPtr)aTreeNode;
            // new String(sbyte*) reads up to the first zero byte and decodes the bytes with the
            // system's default ANSI code page, so newValue must be zero-terminated.
            String strNewValue = new String(newValue);
            internalInstance.ModifyChildNodeValueByIndex(treeNode, strNewValue, index);
        }
    }

    /// <summary>
    /// Renames a tree node. As in the other node calls, the call is silently dropped if the watch
    /// window service is not registered.
    /// </summary>
    unsafe static internal void WatchWindowModifyTreeNodeName(void* aTreeNode, sbyte* newName)
    {
        IWatchWindowInternal internalInstance = null;
        internalInstance = (IWatchWindowInternal)ServiceManager.Instance.GetService(typeof(SWatchWindowInternal));

        if (internalInstance != null)
        {
            IntPtr treeNode = (IntPtr)aTreeNode;
            String strNewName = new String(newName);
            internalInstance.ModifyTreeNodeName(treeNode, strNewName);
        }
    }

    /// <summary>
    /// Asks the service to refresh the grid that the integer aTreeGridView identifies. This is the
    /// only call here that takes no pointers.
    /// </summary>
    static internal void WatchWindowTreeGridViewRefresh(int aTreeGridView)
    {
        IWatchWindowInternal internalInstance = null;
        internalInstance = (IWatchWindowInternal)ServiceManager.Instance.GetService(typeof(SWatchWindowInternal));

        if (internalInstance != null)
        {
            internalInstance.TreeGridViewRefresh(aTreeGridView);
        }
    }

    /// <summary>
    /// Deletes nodes that match the given root and child names. The name matching is done by the
    /// service.
    /// </summary>
    unsafe static internal void WatchWindowDeleteNodesByNames(int aTreeGridView, sbyte* rootNodeName, sbyte* childNodeName)
    {
        IWatchWindowInternal internalInstance = null;
        internalInstance = (IWatchWindowInternal)ServiceManager.Instance.GetService(typeof(SWatchWindowInternal));

        if (internalInstance != null)
        {
            String strRootNodeName = new String(rootNodeName);
            String strChildNodeName = new String(childNodeName);
            internalInstance.DeleteNodesBynames(aTreeGridView, strRootNodeName, strChildNodeName);
        }
    }

    /// <summary>
    /// Rebuilds an existing node from the current properties of a .NET object reached through its
    /// native interface pointer.
    /// </summary>
    unsafe static internal void WatchWindowModifyDotNetObject(int aTreeGridView, void* aExistingVeeTreeNode, void* pIUnk)
    {
        IWatchWindowInternal internalInstance = null;
        ArrayList dotNetObjectFields = null;

        Vee2Net vee2net = null;
        AssemblyReflector assemblyReflector = null;

        vee2net = Vee2NetWrapper.g_vee2NetWrapper.GetVee2NetObject();
        assemblyReflector = vee2net.GetAssemblyReflector();

        // The properties are read through reflection before the service lookup, so this reflection
        // work runs even when no watch window service exists.
        dotNetObjectFields = assemblyReflector.GetDotNetObjectPropertiesFromNativeInterface((IntPtr)pIUnk);
        internalInstance = (IWatchWindowInternal)ServiceManager.Instance.GetService(typeof(SWatchWindowInternal));

        if (internalInstance != null)
        {
            IntPtr aExistingVeeTreeNodeIntPtr = (IntPtr)aExistingVeeTreeNode;
            internalInstance.ModifyDotNetObject(aTreeGridView, aExistingVeeTreeNodeIntPtr, dotNetObjectFields);
        }
    }

    /// <summary>
    /// Writes newValue, given as text, into the named member of the .NET object and returns the
    /// reflector's result shifted up by one. For example, a reflector return of 0 becomes 1.
    /// </summary>
    unsafe static internal int WatchWindowSetValueToDotNetObject(void* pIUnk, sbyte* fieldName, sbyte* newValue)
    {
        int result;
        String newValueString;
        String fieldNameString;

        Vee2Net vee2net = null;
        AssemblyReflector assemblyReflector = null;

        // These lookups are outside the try block, so a failure in getting the Vee2Net object or
        // its reflector reaches the caller instead of producing -1.
        vee2net = Vee2NetWrapper.g_vee2NetWrapper.GetVee2NetObject();
        assemblyReflector = vee2net.GetAssemblyReflector();

        result = -1;

        try
        {
            fieldNameString = new String(fieldName);
            newValueString = new String(newValue);

            result = assemblyReflector.SetValueToDotNetObject((IntPtr)pIUnk, fieldNameString, newValueString) + 1;
        }
        catch (Exception)
        {
            // Any exception during string conversion or the set itself turns into -1 for the
            // native caller.
            result = -1;
        }

        return result;

    }

    /// <summary>
    /// Passes the names of the enum behind the named member to the grid as its allowed values.
    /// Returns false when there are no names or no service; otherwise it returns the service's
    /// answer.
    /// </summary>
    unsafe static internal bool WatchWindowSetValueLimitsOfEnum(void* pIUnk, sbyte* fieldName, int aTreeGridView)
    {
        Vee2Net vee2net = null;
        AssemblyReflector assemblyReflector = null;

        vee2net = Vee2NetWrapper.g_vee2NetWrapper.GetVee2NetObject();
        assemblyReflector = vee2net.GetAssemblyReflector();


        String fieldNameString = null;
        String[] enumValues = null;
        fieldNameString = new String(fieldName);
        enumValues = assemblyReflector.GetEnumNames((IntPtr)pIUnk, fieldNameString);

        if (enumValues != null)
        {
            IWatchWindowInternal internalInstance = null;
            internalInstance = (IWatchWindowInternal)ServiceManager.Instance.GetService(typeof(SWatchWindowInternal));

            if (internalInstance != null)
            {
                return internalInstance.SetValueLimitsOfEnum(enumValues, aTreeGridView);
            }
        }

        return false;
    }

    /// <summary>
    /// Follows restOfPath, split by pathSeparator, into the .NET object and returns the value as an
    /// ANSI buffer. The buffer comes from MarshalAndCopyStringToAnsi.
    /// </summary>
    unsafe static internal sbyte* WatchWindowGetValueOfDotNetObject(void* pIUnk, sbyte* restOfPath, sbyte* pathSeparator)
    {
        String dotNetObjectValues = null;

        Vee2Net vee2net = null;
        AssemblyReflector assemblyReflector = null;

        vee2net = Vee2NetWrapper.g_vee2NetWrapper.GetVee2NetObject();
        assemblyReflector = vee2net.GetAssemblyReflector();

        dotNetObjectValues = null;
        String restOfPathString = new String(restOfPath);
        String pathSeparatorString = new String(pathSeparator);
        dotNetObjectValues = assemblyReflector.GetValueFromDotNetObject((IntPtr)pIUnk, restOfPathString, pathSeparatorString);
        if (dotNetObjectValues != null)
        {
            return MarshalAndCopyStringToAnsi(dotNetObjectValues);
        }
        else
        {
            // A null value from the reflector reaches native code as a null pointer rather than an
            // empty string.
            return null;
        }

    }

    /// <summary>
    /// Adds array children under a parent node. The dimension sizes are passed as a native int
    /// array of length dimension.
    /// </summary>
    unsafe static internal void WatchWindowAddChildOfArray(void* aParentVeeTreeNode, sbyte* aType, int arraySize, int* dimList, int dimension, bool readOnly, int dataType)
    {
        int i;
        IWatchWindowInternal internalInstance = null;
        int[] intDimDesc = null;
        // dimList must hold at least dimension entries. For example, dimension 2 with dimList
        // {3,4} yields intDimDesc {3,4}, while dimension 0 yields an empty array and reads
        // nothing.
        intDimDesc = new int[dimension];

        for (i = 0; i < dimension; ++i)
        {
            intDimDesc[i] = *(dimList + i);
        }

        internalInstance = (IWatchWindowInternal)ServiceManager.Instance.GetService(typeof(SWatchWindowInternal));
        if (internalInstance != null)
        {
            IntPtr parentVeeTreeNode = (IntPtr)aParentVeeTreeNode;
            internalInstance.AddChildOfArray(parentVeeTreeNode, new String(aType), arraySize, intDimDesc, dimension, readOnly, dataType);
        }

    }


    /// <summary>
    /// Reports whether a parent node's children need rebuilding.
    /// </summary>
    unsafe static internal bool WatchWindowNeedUpdateChildNode(void* aParentVeeTreeNode)
    {
        IWatchWindowInternal internalInstance = null;
        internalInstance = (IWatchWindowInternal)ServiceManager.Instance.GetService(typeof(SWatchWindowInternal));

        if (internalInstance != null)
        {
            IntPtr parentVeeTreeNode = (IntPtr)aParentVeeTreeNode;
            return internalInstance.NeedUpdateChildNode(parentVeeTreeNode);
        }
        else
        {
            // With no service, it answers true, which tells the caller an update is needed.
            return true;
        }
    }

    /// <summary>
    /// Stores the update-needed flag that WatchWindowNeedUpdateChildNode reads back through the
    /// same service.
    /// </summary>
    unsafe static internal void WatchWindowSetNeedUpdateChildNodeFlag(void* aParentVeeTreeNode, bool flag)
    {
        IWatchWindowInternal internalInstance = null;
        internalInstance = (IWatchWindowInternal)ServiceManager.Instance.GetService(typeof(SWatchWindowInternal));

        if (internalInstance != null)
        {
            IntPtr parentVeeTreeNode = (IntPtr)aParentVeeTreeNode;
            internalInstance.SetNeedUpdateChildNodeFlag(parentVeeTreeNode, flag);
        }
    }

    /// <summary>
    /// Highlights the item found by root and child name in the given grid.
    /// </summary>
    unsafe static internal void WatchWindowHighLightItem(int aTreeGridView, sbyte* rootNodeName, sbyte* childNodeName)
    {
        IWatchWindowInternal internalInstance = null;
        internalInstance = (IWatchWindowInternal)ServiceManager.Instance.GetService(typeof(SWatchWindowInternal));

        if (internalInstance != null)
        {
            String rootNodeNameString = new String(rootNodeName);
            String childNodeNameString = new String(childNodeName);
            internalInstance.HighlightItem(aTreeGridView, rootNodeNameString, childNodeNameString);
        }

    }

    /// <summary>
    /// Sets the icon type code on an existing node. The meaning of the code is left to the service.
    /// </summary>
    unsafe static internal void WatchWindowSetNodeIconType(void* aExistingNodeGCHandle, int iconType)
    {
        IWatchWindowInternal internalInstance = null;
        internalInstance = (IWatchWindowInternal)ServiceManager.Instance.GetService(typeof(SWatchWindowInternal));
        if (internalInstance != null)
        {
            IntPtr existingNodeGCHandleIntPtr = (IntPtr)aExistingNodeGCHandle;
            internalInstance.SetNodeIconType(existingNodeGCHandleIntPtr, iconType);
        }
    }

    /// <summary>
    /// Removes all children of an existing node through the service.
    /// </summary>
    unsafe static internal void WatchWindowDeleteChildNodes(void* aExistingNodeGCHandle)
    {
        IWatchWindowInternal internalInstance = null;
        internalInstance = (IWatchWindowInternal)ServiceManager.Instance.GetService(typeof(SWatchWindowInternal));
        if (internalInstance != null)
        {
            IntPtr existingNodeGCHandleIntPtr = (IntPtr)aExistingNodeGCHandle;
            internalInstance.DeleteChildNodes(existingNodeGCHandleIntPtr);
        }
    }


    /// <summary>
    /// Sets the data type code on an existing node. This is the same kind of code that
    /// WatchWindowAddChildOfArray passes for array children.
    /// </summary>
    unsafe static internal void WatchWindowSetNodeDataType(void* aExistingNodeGCHandle, int dataType)
    {
        IWatchWindowInternal internalInstance = null;
        internalInstance = (IWatchWindowInternal)ServiceManager.Instance.GetService(typeof(SWatchWindowInternal));
        if (internalInstance != null)
        {
            IntPtr existingNodeGCHandleIntPtr = (IntPtr)aExistingNodeGCHandle;
            internalInstance.SetNodeDataType(existingNodeGCHandleIntPtr, dataType);
        }
    }


    /// <summary>
    /// Adds a placeholder child to the parent node, passing numChildNodes on to the service.
    /// HasFakeChild and ClearFakeChildFlag below query and reset the state this sets.
    /// </summary>
    unsafe static internal void WatchWindowAddFakeChild(int aTreeGridView, void* parentNodeGCHandle, int numChildNodes)
    {

        IWatchWindowInternal internalInstance = null;
        internalInstance = (IWatchWindowInternal)ServiceManager.Instance.GetService(typeof(SWatchWindowInternal));

        if (internalInstance != null)
        {
            IntPtr nodeGCHandle = (IntPtr)parentNodeGCHandle;
            internalInstance.AddFakeChild(aTreeGridView, nodeGCHandle, numChildNodes);
        }


    }

    /// <summary>
    /// Asks whether the parent node still carries a placeholder child. With no service, the answer
    /// is false.
    /// </summary>
    unsafe static internal bool WatchWindowHasFakeChild(void* parentNodeGCHandle)
    {
        IWatchWindowInternal internalInstance = null;
        internalInstance = (IWatchWindowInternal)ServiceManager.Instance.GetService(typeof(SWatchWindowInternal));
        if (internalInstance != null)
        {
            IntPtr nodeGCHandle = (IntPtr)parentNodeGCHandle;
            return internalInstance.HasFakeChild(nodeGCHandle);
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Resets the placeholder flag on the parent node.
    /// </summary>
    unsafe static internal void WatchWindowClearFakeChildFlag(void* parentNodeGCHandle)
    {
        IWatchWindowInternal internalInstance = null;
        internalInstance = (IWatchWindowInternal)ServiceManager.Instance.GetService(typeof(SWatchWindowInternal));
        if (internalInstance != null)
        {
            IntPtr nodeGCHandle = (IntPtr)parentNodeGCHandle;
            internalInstance.ClearFakeChildFlag(nodeGCHandle);
        }
    }


    /// <summary>
    /// Shows the variables view of the watch window by raising a named command instead of calling
    /// the watch window service.
    /// </summary>
    unsafe static internal void WatchWindowShowVariables()
    {
        ICommandBarManager commandBarManager = null;

        commandBarManager = (ICommandBarManager)ServiceManager.Instance.GetService(typeof(SCommandBarManager));
        if (commandBarManager != null)
        {
            commandBarManager.RaiseCommand("View.WatchWindow.Variable");
        }
    }

    /// <summary>
    /// Same as WatchWindowShowVariables, but it raises the terminals view command.
    /// </summary>
    unsafe static internal void WatchWindowShowTerminals()
    {
        ICommandBarManager commandBarManager = null;

        commandBarManager = (ICommandBarManager)ServiceManager.Instance.GetService(typeof(SCommandBarManager));
        if (commandBarManager != null)
        {
            commandBarManager.RaiseCommand("View.WatchWindow.Terminal");
        }
    }

    /// <summary>
    /// Forwards windowType to the service's DisableWhenRunning. The meaning of the value is left to
    /// the service.
    /// </summary>
    unsafe static internal void WatchWindowDisableWhenRunning(int windowType)
    {
        IWatchWindowInternal internalInstance = null;
        internalInstance = (IWatchWindowInternal)ServiceManager.Instance.GetService(typeof(SWatchWindowInternal));
        if (internalInstance != null)
        {
            internalInstance.DisableWhenRunning(windowType);
        }
    }
}
