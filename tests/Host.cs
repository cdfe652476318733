using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;

// Every test plays VEE's part: it registers stand-in services, which are process-wide, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Native strings and GCHandles as VEE's engine hands them to Module1; freed at the end of a test.</summary>
unsafe class Native : IDisposable
{
    readonly List<IntPtr> strings = new List<IntPtr>();
    readonly List<GCHandle> handles = new List<GCHandle>();

    public sbyte* Str(string s)
    {
        IntPtr p = Marshal.StringToHGlobalAnsi(s);
        strings.Add(p);
        return (sbyte*)p;
    }

    public void* Handle(object o)
    {
        // Alloc accepts null, which yields the empty handle used by tests; the handle keeps its
        // target alive until Dispose.
        GCHandle h = GCHandle.Alloc(o);
        handles.Add(h);
        return GCHandle.ToIntPtr(h).ToPointer();
    }

    static readonly string TempRoot = Path.Combine(Path.GetTempPath(), "VeeTests");

    /// <summary>
    /// Runs once per process, so each run starts with an empty temp tree while folders stay
    /// available for inspection afterwards.
    /// </summary>
    static Native()
    {
        if (Directory.Exists(TempRoot))
            Directory.Delete(TempRoot, true);
    }

    /// <summary>A new empty folder under the tests' temp folder, which the next run empties.</summary>
    public static string TempDir()
    {
        string dir = Path.Combine(TempRoot, Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>Registers a stand-in service as VEE's IDE does (null unregisters it) and hands it back.</summary>
    public static T Register<T>(Type id, T service)
    {
        Agilent.Vee.Services.ServiceManager.Instance.AddService(id, service);
        return service;
    }

    /// <summary>
    /// Only for strings allocated by Module1, since it frees them with Module1.free. A null pointer
    /// comes back as null.
    /// </summary>
    public static string Take(sbyte* s)
    {
        string text = s == null ? null : new string(s);
        Module1.free(s);
        return text;
    }

    public void Dispose()
    {
        strings.ForEach(Marshal.FreeHGlobal);
        handles.ForEach(h => h.Free());
    }
}
