// Stand-in for VEE's extension object host (a .NET addin as a VEE object) and its IDE bitmap resources.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Agilent.Vee.ActiveDocView
{
    public struct DataTypeSchema
    {
        public int DataType;
        public int Dimension;
    }

    // Terminals are the addin's public properties; Execute/PreRun/PostRun/ShowHelp call its parameterless methods.
    public class ExVeeObjectHost
    {
        // VERMIX data type codes by index (BYTE=1 ... BOOLEAN=9), as Veemix90's veeDataType, which this assembly cannot reference.
        static readonly Type[] VeeTypes = { null, typeof(byte), typeof(short), typeof(ushort), typeof(int), typeof(long), typeof(float), typeof(double), typeof(string), typeof(bool) };

        public object Addin { get; }
        public string ObjectData { get; set; }
        public Size Size { get; set; }
        public IntPtr EvoView { get; private set; }
        public List<(string Name, int PinType)> Terminals { get; } = new List<(string Name, int PinType)>();

        public ExVeeObjectHost(string addinFullName, string assemblyName)
        {
            Assembly assembly = File.Exists(assemblyName) ? Assembly.LoadFrom(assemblyName) : Assembly.Load(assemblyName);
            Addin = Activator.CreateInstance(assembly.GetType(addinFullName, true));
        }

        public string DefaultTitle
        {
            get { return Addin.GetType().Name; }
        }

        PropertyInfo Terminal(string name)
        {
            return Addin.GetType().GetProperty(name) ?? throw new ArgumentException("No terminal property " + name, nameof(name));
        }

        void Invoke(string method)
        {
            Addin.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null)?.Invoke(Addin, null);
        }

        public void SetValueOnInputTerminal(string name, object value, int pinType)
        {
            Terminal(name).SetValue(Addin, value);
        }

        public object GetValueOfOutputTerminal(string name)
        {
            return Terminal(name).GetValue(Addin);
        }

        public DataTypeSchema GetVeeDataTypeOfTerminal(string name, int pinType)
        {
            Type type = Addin.GetType().GetProperty(name)?.PropertyType;
            if (type == null)
            {
                return new DataTypeSchema { DataType = -1 };
            }
            int index = Array.IndexOf(VeeTypes, type.IsArray ? type.GetElementType() : type);
            return new DataTypeSchema { DataType = index > 0 ? index : -1, Dimension = type.IsArray ? type.GetArrayRank() : 0 };
        }

        public void Execute()
        {
            Invoke("Execute");
        }

        public void PreRun()
        {
            Invoke("PreRun");
        }

        public void PostRun()
        {
            Invoke("PostRun");
        }

        public void ShowHelp()
        {
            Invoke("ShowHelp");
        }

        public Bitmap RenderToBitmap()
        {
            var bitmap = new Bitmap(Size.Width, Size.Height);
            (Addin as Control)?.DrawToBitmap(bitmap, new Rectangle(Point.Empty, Size));
            return bitmap;
        }

        public void AddedTerminalEvent(string name, int pinType)
        {
            Terminals.Add((name, pinType));
        }

        public void RemovedTerminalEvent(string name, int pinType)
        {
            Terminals.Remove((name, pinType));
        }

        public void RefEvoView(IntPtr evoView)
        {
            EvoView = evoView;
        }
    }
}

namespace Agilent.Vee.Ide
{
    // Pictures by name: first the host's Images, then a file in ImageFolder (name with or without extension);
    // a missing picture is a blank 16x16 placeholder.
    public class IdeResourcesInterop
    {
        public static IdeResourcesInterop Instance { get; } = new IdeResourcesInterop();
        public static Dictionary<string, Bitmap> Images { get; } = new Dictionary<string, Bitmap>(StringComparer.OrdinalIgnoreCase);
        public static string ImageFolder { get; set; }

        // forDib: the caller copies the pixels into a device-independent bitmap (true) or makes an HBITMAP (false);
        // the stand-in hands back the same picture either way.
        public static Bitmap GetBitmapResourceByName(string name, bool forDib)
        {
            if (Images.TryGetValue(name, out Bitmap image))
            {
                return image;
            }
            if (ImageFolder != null && Directory.Exists(ImageFolder))
            {
                foreach (string file in Directory.GetFiles(ImageFolder))
                {
                    if (string.Equals(Path.GetFileName(file), name, StringComparison.OrdinalIgnoreCase)
                        || string.Equals(Path.GetFileNameWithoutExtension(file), name, StringComparison.OrdinalIgnoreCase))
                    {
                        return new Bitmap(file);
                    }
                }
            }
            return new Bitmap(16, 16);
        }
    }
}
