// Stand-in for VEE's vee2net Vee2Net: the entry object for reflection, .NET object types and hosted controls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Agilent.Vee.Vee2Net;

namespace Agilent.Vee.Vee2NetInterop
{
    public class Vee2Net
    {
        AssemblyReflector reflector;
        XMLDocParser docParser;

        // The objects whose property dialog was asked for, with their names, in order.
        public List<(object Target, string Name)> ShownPropertyDialogs { get; } = new List<(object Target, string Name)>();
        public bool ControlDesignMode { get; private set; }

        static object Target(IntPtr handle) => AssemblyReflector.Target(handle);

        public AssemblyReflector GetAssemblyReflector() => reflector ?? (reflector = new AssemblyReflector());

        public XMLDocParser GetXMLDocParser() => docParser ?? (docParser = new XMLDocParser());

        public bool IsConvertToClrTypeSupported(IntPtr handle, bool isTypeObject) =>
            (isTypeObject ? (Type)Target(handle) : Target(handle).GetType()) != typeof(object);

        public bool CompareTypeWithNativeInterface(IntPtr typeHandle, IntPtr unknownHandle, IntPtr dispatchHandle) =>
            ((Type)Target(typeHandle)).IsInstanceOfType(Target(unknownHandle != IntPtr.Zero ? unknownHandle : dispatchHandle));

        public string GetTypeNameFromNativeInterface(string declaredType, string reflectionType, IntPtr unknown, IntPtr dispatch)
        {
            IntPtr h = unknown != IntPtr.Zero ? unknown : dispatch;
            return (h == IntPtr.Zero ? null : Target(h)?.GetType().FullName) ?? declaredType;
        }

        public IntPtr GetIUnknownFromType(IntPtr typeHandle) => AssemblyReflector.NewHandle((Type)Target(typeHandle));

        public bool CastComObjToDotNetObj(IntPtr unknown, IntPtr typeHandle) => CompareTypeWithNativeInterface(typeHandle, unknown, IntPtr.Zero);

        public string GetAssemblyQualifiedName(string typeName)
        {
            Type t = Type.GetType(typeName);
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                t = t ?? a.GetType(typeName);
            return t?.AssemblyQualifiedName;
        }

        public bool ShowPropertyDialog(IntPtr objHandle, string name)
        {
            object o = Target(objHandle);
            if (o == null)
                return false;
            ShownPropertyDialogs.Add((o, name));
            return true;
        }

        // A Panel hosts the controls; VEE holds it as a COM IUnknown.
        public IntPtr CreateContainerControl() => Marshal.GetIUnknownForObject(new Panel());

        static Control Container(IntPtr unknown) => Marshal.GetObjectForIUnknown(unknown) as Control;

        public bool AddControlToContainer(IntPtr container, IntPtr control)
        {
            Control parent = Container(container), child = Target(control) as Control;
            if (parent == null || child == null)
                return false;
            parent.Controls.Add(child);
            return true;
        }

        public bool RemoveControlFromContainer(IntPtr container, IntPtr control)
        {
            Control parent = Container(container), child = Target(control) as Control;
            if (parent == null || child == null || !parent.Controls.Contains(child))
                return false;
            parent.Controls.Remove(child);
            return true;
        }

        public void DisposeDotNetControl(IntPtr control) => ((Control)Target(control)).Dispose();

        public void TryDisposeDotNetObject(IntPtr handle) => (Target(handle) as IDisposable)?.Dispose();

        public void SetControlDesignMode(bool designMode) => ControlDesignMode = designMode;

        public Size GetControlExtent(IntPtr control) => ((Control)Target(control)).Size;

        public void UpdateControlExtent(IntPtr container, IntPtr control) => Container(container).Size = ((Control)Target(control)).Size;
    }
}
