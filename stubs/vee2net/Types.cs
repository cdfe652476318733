// Stand-in for VEE's vee2net data types: assembly info, member browse info and member kinds.
using System;
using System.Collections;

namespace Agilent.Vee.Vee2NetInterop
{
    [Serializable]
    public class ManagedAssemblyInfo
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string FileName { get; set; }
        public string Description { get; set; }
        public string Guid { get; set; }
        public bool IsPrimaryInterop { get; set; }
        public ArrayList TopLevelNamespaces { get; set; } = new ArrayList();
        // GCHandles (as IntPtr) to the assembly's public types.
        public ArrayList ClassTypes { get; set; } = new ArrayList();
        public ArrayList InterfaceTypes { get; set; } = new ArrayList();
        public ArrayList StructTypes { get; set; } = new ArrayList();
    }
}

namespace Agilent.Vee.Vee2Net
{
    // The values match tagBROWSEKIND in Veemix90 (Module1 casts one to the other by value).
    [Flags]
    public enum MemberKind
    {
        Method = 0x1,
        Constructor = 0x2,
        Field = 0x4,
        Event = 0x8,
        Enum = 0x10,
        Array = 0x20,
        Static = 0x40,
        Readable = 0x80,
        Writable = 0x100
    }

    [Serializable]
    public class ManagedBrowseInfo
    {
        public string Name { get; set; }
        public IntPtr MemberInfo { get; set; }
        public MemberKind MemberKind { get; set; }
    }
}
