// The host's part, as VEE plays it: register the IDE's services, then call Module1 as VEE's engine does.
using System;
using System.Runtime.InteropServices;
using Agilent.Vee.Ide.Services;
using Agilent.Vee.ObjectModel;
using Agilent.Vee.Services;
using Agilent.Vee.VeerunInterop;

unsafe static class Program
{
    /// <summary>
    /// Returns a pointer to an ANSI copy of the string in unmanaged memory, which is the form
    /// Module1's sbyte* parameters take.
    /// </summary>
    static sbyte* Str(string s)
    {
        return (sbyte*)Marshal.StringToHGlobalAnsi(s);
    }

    static void Main()
    {
        // Kept in a local because the instance registered as SWatchWindowInternal also creates the
        // node that Module1 renames below.
        WatchWindow watchWindow = new WatchWindow();
        ServiceManager.Instance.AddService(typeof(SStatusBar), new StatusBar());
        ServiceManager.Instance.AddService(typeof(SUserSettings), new UserSettings());
        ServiceManager.Instance.AddService(typeof(SWatchWindowInternal), watchWindow);

        // The size 64 is passed along with the buffer, and new string(sbyte*) reads the buffer
        // only up to its first zero byte.
        sbyte* buffer = stackalloc sbyte[64];
        Module1.SStatusBar_WriteStatus(Str("Ready"));
        Module1.SStatusBar_get_CurrentStatusMessage(buffer, 64);
        Console.WriteLine("Status bar message:   " + new string(buffer));

        // Written and then read back under the same key, so the printed value is 5 only if the
        // setting round-trips through Module1.
        Module1.SUserSettings_WriteInt(Str("DataflowRate"), 5);
        Console.WriteLine("User setting:         DataflowRate = " + Module1.SUserSettings_ReadInt(Str("DataflowRate")));

        IntPtr node = watchWindow.AddRootNode(0, "x", "1", "Int32");
        Module1.WatchWindowModifyTreeNodeName(node.ToPointer(), Str("counter"));
        Console.WriteLine("Watch window node:    x renamed " + WatchWindow.NodeOf(node).Name);

        tagASSEMTYPEINFO type = new tagASSEMTYPEINFO();
        type.pszTypeName = Str("System.Math");
        // The Type object crosses as a GCHandle turned into a raw pointer, which the callee can
        // turn back into the object with GCHandle.FromIntPtr.
        type.pGCHandle = GCHandle.ToIntPtr(GCHandle.Alloc(typeof(Math))).ToPointer();
        tagASSEMBROWSEINFO* members = Module1.getAssemblyBrowseInfo(&type);
        Console.WriteLine("Members of System.Math through vee2net (the first five):");
        tagASSEMBROWSEINFO* member = members;
        // Follows pvNext and stops after five members or at a null link, whichever comes first.
        for (int i = 0; i < 5 && member != null; i++, member = (tagASSEMBROWSEINFO*)member->pvNext)
            Console.WriteLine("    " + new string(Module1.decoratedStringForAssemblyMember(&type, member)));
        // Freed only after the loop, because the loop still reads each member and its pvNext link.
        Module1.freeAssemblyBrowseInfoList(members);

        long value;
        Module1.StrtoInt64(Str("2.5k"), &value);
        Console.WriteLine("Int64 parsed from 2.5k: " + value);

        Console.WriteLine("Product:              " + ProductInfo.GetFullProductName(Flavor.VeeClassic));
    }
}
