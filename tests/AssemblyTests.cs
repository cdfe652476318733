/*
 * Tests for the Module1 functions that read .NET assemblies into native linked lists of
 * tagASSEMBLYINFO, tagASSEMTYPEINFO and tagASSEMBROWSEINFO entries, describe and document their
 * members, merge and copy those lists, read type-library registrations from the registry, and pass
 * .NET objects and controls through the Vee2Net object. Input assemblies are either this test
 * assembly, copied to a temporary directory, or a Dep/User pair emitted by Emitter in a separate
 * application domain and saved to disk. The helpers walk the native lists by pointer, and each
 * test frees the lists it gets back. Tests that check a report clear VeerunNativeMethods.Reports
 * and CautionInfo first, so that the report they read is the only one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Agilent.Vee.Vee2NetInterop;
using Agilent.Vee.VeerunInterop;
using Microsoft.Win32;
using Xunit;

namespace Vee.Samples
{
    /// <summary>
    /// A browse target of a fixed shape: a constructor taking a long, an instance method taking an
    /// int and a DateTime, and a read-only string property. The expected strings in
    /// BrowsesATypesMembersSignaturesAndDocs and the member ID in its XML file follow these exact
    /// signatures, so any change here must be made there as well.
    /// </summary>
    public class BrowseSample
    {
        public BrowseSample(long n) { }
        public int Twice(int x, DateTime at) => 2 * x;
        public string Name => "";
    }
}

/// <summary>
/// The class is unsafe because the tests read native structures through raw pointers.
/// </summary>
public unsafe class AssemblyTests
{
    // Dep<id>.dll (public Dep.Inner.Base) and User<id>.dll (public Derived : Base) saved in dir; returns User's path.
    // With a type library GUID, Dep is that type library's interop assembly.
    // Emitted in a domain of its own: a dynamic assembly left in this one would answer to the saved one's name.
    public class Emitter : MarshalByRefObject
    {
        /// <summary>
        /// The same id is appended to both assembly names and both file names, so every call writes
        /// new file names and no name collides with an assembly that an earlier call has already
        /// loaded.
        /// </summary>
        public string Pair(string dir, string typeLibGuid)
        {
            string id = Guid.NewGuid().ToString("N");
            // AssemblyBuilderAccess.Save together with dir makes a later Save write the assembly
            // into that directory.
            Func<string, AssemblyBuilder> define = name => AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(name + id), AssemblyBuilderAccess.Save, dir);
            AssemblyBuilder dep = define("Dep"), user = define("User");
            // GuidAttribute and ImportedFromTypeLibAttribute on Dep make it read as the interop
            // assembly of the type library with that GUID, which
            // TypeLibRegistrationFillsAnInteropEntry then looks up in the registry.
            if (typeLibGuid != null)
            {
                dep.SetCustomAttribute(new CustomAttributeBuilder(typeof(GuidAttribute).GetConstructor(new[] { typeof(string) }), new object[] { typeLibGuid }));
                dep.SetCustomAttribute(new CustomAttributeBuilder(typeof(ImportedFromTypeLibAttribute).GetConstructor(new[] { typeof(string) }), new object[] { "Sample" }));
            }
            // Each module file name equals the name later passed to Save, so each assembly's
            // manifest and its single type are written to one file.
            Type b = dep.DefineDynamicModule("Dep" + id + ".dll").DefineType("Dep.Inner.Base", TypeAttributes.Public).CreateType();
            // Derived takes its base type from Dep, so User references Dep, which is the
            // dependency the tests later resolve, copy or report as missing.
            user.DefineDynamicModule("User" + id + ".dll").DefineType("Derived", TypeAttributes.Public, b).CreateType();
            dep.Save("Dep" + id + ".dll");
            user.Save("User" + id + ".dll");
            return Path.Combine(dir, "User" + id + ".dll");
        }
    }

    static string EmitPair(string dir, string typeLibGuid = null)
    {
        // The new domain reuses this domain's setup information, so it can load the test assembly
        // and create an Emitter inside it.
        AppDomain domain = AppDomain.CreateDomain("Emit", null, AppDomain.CurrentDomain.SetupInformation);
        try
        {
            // Emitter derives from MarshalByRefObject, so the unwrapped value is a proxy: Pair
            // runs inside the other domain, and only the returned path string comes back to this
            // one.
            return ((Emitter)domain.CreateInstanceAndUnwrap(typeof(Emitter).Assembly.FullName, typeof(Emitter).FullName)).Pair(dir, typeLibGuid);
        }
        finally
        {
            // Unloading the domain in finally discards the dynamic assemblies even if Pair throws,
            // leaving only the saved files on disk.
            AppDomain.Unload(domain);
        }
    }

    /// <summary>
    /// Walks the type list and compares each null-terminated ANSI name with name, ordinally and
    /// case-sensitively; the result is null if the list is empty or no entry matches.
    /// </summary>
    static tagASSEMTYPEINFO* FindType(tagASSEMTYPEINFO* t, string name)
    {
        while (t != null && new string(t->pszTypeName) != name)
            t = t->pNextType;
        return t;
    }

    static tagASSEMBROWSEINFO* FindMember(tagASSEMBROWSEINFO* b, string name)
    {
        // pvNext is untyped, so the walk casts it back to the entry type; the matching rules are
        // the same as in FindType.
        while (b != null && new string(b->pszDecoratedName) != name)
            b = (tagASSEMBROWSEINFO*)b->pvNext;
        return b;
    }

    /// <summary>
    /// Collects the display names in list order, which is what the merge assertions compare
    /// against.
    /// </summary>
    static List<string> DisplayNames(tagASSEMBLYINFO* p)
    {
        var names = new List<string>();
        for (; p != null; p = p->pNext)
            names.Add(new string(p->pszDisplayName));
        return names;
    }

    static tagASSEMBLYINFO* Entry(string displayName)
    {
        // calloc zeroes the whole entry, so every field other than the display name, including
        // pNext, starts out null. These entries are later handed to Module1's merge and free
        // functions.
        var p = (tagASSEMBLYINFO*)Module1.calloc(1, (uint)sizeof(tagASSEMBLYINFO));
        p->pszDisplayName = Module1.MarshalAndCopyStringToAnsi(displayName);
        return p;
    }

    [Fact]
    public void BrowsesATypesMembersSignaturesAndDocs()
    {
        // The test assembly is copied so that a side-by-side XML documentation file with the same
        // base name can be written next to the copy.
        string file = Path.Combine(Native.TempDir(), "VeeTests.dll");
        File.Copy(typeof(AssemblyTests).Assembly.Location, file);
        // The whitespace run inside the summary is expected to come back as one space: the XML
        // documentation parser trims "Doubles\n   x." and then replaces each whitespace run with a
        // single space, which gives "Doubles x.".
        File.WriteAllText(Path.ChangeExtension(file, ".xml"), "<doc><members><member name=\"M:Vee.Samples.BrowseSample.Twice(System.Int32,System.DateTime)\">"
            + "<summary>Doubles\n   x.</summary></member></members></doc>");
        tagASSEMBLYINFO* info = Module1.getBasicAssemblyInfoFromFile(file);
        Assert.True(Module1.getAdvancedAssemblyInfo(info, true));
        tagASSEMTYPEINFO* type = FindType(info->pClassTypeHead, "Vee.Samples.BrowseSample");
        Assert.Equal("Vee.Samples.BrowseSample", Native.Take(Module1.getTypeNameFromTypeIntPtr(type->pGCHandle)));

        tagASSEMBROWSEINFO* members = Module1.getAssemblyBrowseInfo(type);
        // The constructor is found under the type's own name, "BrowseSample".
        tagASSEMBROWSEINFO* twice = FindMember(members, "Twice"), ctor = FindMember(members, "BrowseSample"), name = FindMember(members, "Name");
        // With false, the call string carries only the parameter names; the decorated strings
        // below add the types, the member kind and the return type.
        Assert.Equal("Twice(x, at)", Native.Take(Module1.stringForAssemblyMember(type, twice, false)));
        Assert.Equal("METHOD Int32 Twice(Int32 x, DateTime at)", Native.Take(Module1.decoratedStringForAssemblyMember(type, twice)));
        Assert.Equal("CONSTRUCTOR browsesample = BrowseSample(Int64 n)", Native.Take(Module1.decoratedStringForAssemblyMember(type, ctor)));
        Assert.Equal("PROPERTY String Name\nread-only", Native.Take(Module1.decoratedStringForAssemblyMember(type, name)));
        Assert.Equal("Doubles x.", Native.Take(Module1.descriptionForAssemblyMember(info, type, twice)));
        // The constructor's documentation ID, M:Vee.Samples.BrowseSample.#ctor(System.Int64), has
        // no member element in the XML file, so no summary is found and the result is null.
        Assert.True(Module1.descriptionForAssemblyMember(info, type, ctor) == null);
        Assert.Equal("System.Int32", Native.Take(Module1.getAssemblyMemberByMI(twice->pvMemberInfo, twice->bi)));
        Assert.Equal("Vee.Samples.BrowseSample", Native.Take(Module1.getDeclaringTypeByMI(twice->pvMemberInfo)));
        Assert.Equal("System.String", Native.Take(Module1.getAssemblyMemberType(name)));
        // Only the DateTime parameter gets an asClrType line, which is placed ahead of the
        // decorated name " twice"; the Int32 parameter gets none.
        Assert.Equal("at = asClrType(at, \"System.DateTime\")\n twice",
            Native.Take(Module1.addVariantSupportFunctionsForDotNet(Module1.MarshalAndCopyStringToAnsi(" twice"), type, twice)));

        string qualified = typeof(Vee.Samples.BrowseSample).AssemblyQualifiedName;
        Assert.Equal(qualified, Native.Take(Module1.GetAssemblyQualifiedTypeName("Vee.Samples.BrowseSample", new string(info->pszDisplayName))));
        Assert.Equal(qualified, Module1.vee2NetGetAssemblyQualifiedName("Vee.Samples.BrowseSample"));
        // Freeing the browse list returns null.
        Assert.True(Module1.freeAssemblyBrowseInfoList(members) == null);
        Module1.freeAssemblyInfo(info);
    }

    [Fact]
    public void BrowsingAnswersNullForNothingAndCautionsABrokenType()
    {
        using (Native n = new Native())
        {
            VeerunNativeMethods.Reports.Clear();
            VeerunNativeMethods.CautionInfo.Clear();
            // The GC handle points at a string rather than a Type, so browsing this entry fails;
            // the report's third line names InvalidCastException.
            tagASSEMTYPEINFO notAType = new tagASSEMTYPEINFO { pszTypeName = n.Str("Bogus"), pGCHandle = n.Handle("not a type") };
            Assert.True(Module1.getAssemblyBrowseInfo(&notAType) == null);
            VeerunReport report = VeerunNativeMethods.Reports.Single();
            Assert.Equal("Failed to get .NET assembly type information.", report.Title);
            Assert.Equal(new[] { "Type: Bogus", "", typeof(InvalidCastException).FullName }, report.Lines.Take(3));

            tagASSEMBROWSEINFO property = new tagASSEMBROWSEINFO { bi = tagBROWSEKIND.BROWSEKIND_READABLE };
            sbyte* decName = n.Str(" p");
            // For a readable property on the broken type, the same pointer comes back unchanged.
            Assert.True(Module1.addVariantSupportFunctionsForDotNet(decName, &notAType, &property) == decName);
            Assert.True(Module1.getAssemblyBrowseInfo(null) == null);
            Assert.True(Module1.stringForAssemblyMember(&notAType, null, true) == null);
            Assert.True(Module1.getAssemblyMemberByMI(null, 0) == null);
            // None.dll does not exist, so there is no documentation file to read and the
            // description is null.
            tagASSEMBLYINFO noDocs = new tagASSEMBLYINFO { pszAssemblyFileName = n.Str(Path.Combine(Native.TempDir(), "None.dll")) };
            Assert.True(Module1.descriptionForAssemblyMember(&noDocs, &notAType, &property) == null);
            Assert.True(Module1.GetAssemblyQualifiedTypeName("No.Such", typeof(AssemblyTests).Assembly.FullName) == null);
        }
    }

    [Fact]
    public void ReadsAnAssemblysInformationSymbolsReferencesAndHelp()
    {
        // Dep's path comes from User's path because the two emitted names differ only in that
        // prefix. appBase starts out as an empty directory.
        string dir = Native.TempDir(), appBase = Native.TempDir(), file = EmitPair(dir), dep = file.Replace("User", "Dep");
        using (Native n = new Native())
        {
            Assert.True(Module1.isManaged(file));
            // A 64-bit (PE32+) assembly from mcs, without the import address table that such an assembly need not have.
            string x64 = Path.Combine(dir, "X64.dll");
            File.WriteAllText(x64 + ".cs", "public class X64 { }");
            Process.Start("mcs", "-target:library -platform:x64 -out:\"" + x64 + "\" \"" + x64 + ".cs\"").WaitForExit();
            byte[] image = File.ReadAllBytes(x64);
            // From the PE format: offset 60 holds the offset of the PE header, and the 4-byte
            // signature plus the 20-byte file header make 24. In a PE32+ optional header, the
            // import address table's data directory (an RVA and a size, 8 bytes) sits at 208. For
            // example, with the PE header at 128, bytes 360 to 367 are set to zero.
            Array.Clear(image, BitConverter.ToInt32(image, 60) + 24 + 208, 8);
            File.WriteAllBytes(x64, image);
            Assert.True(Module1.isManaged(x64));
            // An app base without vee2net: the query domain finds it through Vee2NetWrapper.IntializeVeeResolver.
            Module1.Vee2NetWrapperSetAppBaseDir(n.Str(appBase));
            tagASSEMBLYINFO* info = Module1.getnLoadBasicAssemblyInfoFromFile(n.Str(file));
            Assert.Equal(Path.GetFileNameWithoutExtension(file), new string(info->pszName));
            Assert.Equal(AssemblyName.GetAssemblyName(file).FullName, new string(info->pszDisplayName));
            Assert.Equal(file, new string(info->pszAssemblyFileName));

            // Derived has no namespace, so after the type lists are filled no namespace is
            // reported as present.
            Assert.True(Module1.getAdvancedAssemblyInfos(info));
            Assert.Equal("Derived", new string(info->pClassTypeHead->pszTypeName));
            Assert.False(Module1.isAnyAssemblyNamespacePresent(info));
            AssemblySymbolTable symbols = VeerunNativeMethods.SymbolTables[(IntPtr)info->pSymbolTable];
            // With true, the namespace-less types are entered into the symbol table by name with
            // their GC handles; with false they are removed again, which leaves the table empty.
            Module1.updateSymbolTablesForNamespacelessTypes(info, true);
            Assert.Equal((IntPtr)info->pClassTypeHead->pGCHandle, symbols.Types["Derived"]);
            Module1.updateSymbolTablesForNamespacelessTypes(info, false);
            Assert.Empty(symbols.Types);

            // The only indirect reference is Dep, which User reaches through Derived's base type.
            tagASSEMBLYINFO* refs = Module1.getIndirectlyReferencedAssemblyInfos(info, false);
            Assert.True(new string(refs->pszAssemblyFileName) == dep && refs->pNext == null);
            Module1.freeAssemblyInfoList(refs);
            // Merging appends Dep after info, and Dep's Dep.Inner.Base brings in both the
            // namespace "Dep" and the tree child "Inner".
            Module1.mergeIndirectlyReferencedAssemblyInfo(info);
            tagASSEMBLYINFO* depInfo = info->pNext;
            Assert.Equal(dep, new string(depInfo->pszAssemblyFileName));
            Assert.True(Module1.isAnyAssemblyNamespacePresent(info));
            Assert.Equal(new[] { "Dep" }, VeerunNativeMethods.SymbolTables[(IntPtr)depInfo->pSymbolTable].Namespaces);
            Assert.Equal("Inner", new string(((tagNameTreeNode*)depInfo->pvTree)->pChildNode->sName));

            // No help file is found until a .chm file with the assembly's base name exists next to
            // it.
            Assert.True(Module1.getAssemblyHelpFile(info) == null);
            File.WriteAllText(Path.ChangeExtension(file, ".chm"), "");
            Assert.Equal(Path.ChangeExtension(file, ".chm"), Native.Take(Module1.getAssemblyHelpFile(info)));

            Module1.copyAssembliesToAppBase(info);
            Vee2NetWrapper.g_vee2NetWrapper.SetAppBaseDir(null);
            // Both User and Dep are expected in the app base.
            Assert.True(File.Exists(Path.Combine(appBase, Path.GetFileName(file))) && File.Exists(Path.Combine(appBase, Path.GetFileName(dep))));

            // After the Vee2Net object is released, loadAssemblyInfos is expected to load the file
            // into the reflector of the object that GetVee2NetObject returns next.
            Module1.Vee2NetWrapperReleaseVee2NetObject();
            Module1.loadAssemblyInfos(info);
            Assert.Contains(file, Vee2NetWrapper.g_vee2NetWrapper.GetVee2NetObject().GetAssemblyReflector().LoadedAssemblies.Select(a => a.Location));
            Module1.freeAssemblyInfoList(info);
        }
    }

    [Fact]
    public void AMissingDependencyOrNoAssemblyIsReported()
    {
        // Only User is copied into other, so Dep cannot be found next to it.
        string dir = Native.TempDir(), other = Native.TempDir(), file = Path.Combine(other, Path.GetFileName(EmitPair(dir)));
        File.Copy(Path.Combine(dir, Path.GetFileName(file)), file);
        // The file starts with "MZ" but has no valid image, so it is neither managed nor readable
        // as an assembly.
        File.WriteAllText(Path.Combine(other, "Text.dll"), "MZ but no assembly");
        VeerunNativeMethods.Reports.Clear();
        VeerunNativeMethods.CautionInfo.Clear();
        using (Native n = new Native())
        {
            tagASSEMBLYINFO* info = Module1.getBasicAssemblyInfoFromFile(file);
            Assert.False(Module1.getAdvancedAssemblyInfo(info, true));
            VeerunReport report = VeerunNativeMethods.Reports.Single();
            Assert.Equal("Failed to obtain detailed assembly information for:", report.Title);
            Assert.True(report.CancelDisabled);
            Assert.Equal(new string(info->pszDisplayName), report.Lines[0]);
            Assert.Contains("Could not find the following dependent assemblies:", report.Lines);
            Assert.Contains(AssemblyName.GetAssemblyName(Path.Combine(dir, Path.GetFileName(file).Replace("User", "Dep"))).FullName, report.Lines);
            Module1.freeAssemblyInfo(info);

            string text = Path.Combine(other, "Text.dll");
            Assert.False(Module1.isManaged(text));
            Assert.True(Module1.getBasicAssemblyInfoFromFile(text) == null);
            Assert.True(Module1.getnLoadBasicAssemblyInfoFromFile(n.Str(text)) == null);
            // Text.txt was never written, so this asks about a file that does not exist.
            Assert.True(Module1.getBasicAssemblyInfoFromFile(Path.Combine(other, "Text.txt")) == null);

            // Gone.dll does not exist, so copying it fails; the report's first line names both the
            // source file and the target directory.
            tagASSEMBLYINFO* missing = Entry("Gone");
            missing->pszAssemblyFileName = Module1.MarshalAndCopyStringToAnsi(Path.Combine(other, "Gone.dll"));
            Module1.copyAssembliesToDirectory(missing, n.Str(dir));
            Assert.Equal("Failed to save the referenced .NET assemblies with the VEE program.", VeerunNativeMethods.Reports.Last().Title);
            Assert.Equal("Could not copy " + Path.Combine(other, "Gone.dll") + " to " + dir, VeerunNativeMethods.Reports.Last().Lines[0]);
            Module1.freeAssemblyInfo(missing);
        }
    }

    [Fact]
    public void AssemblyListsMergeByNameOrByVersionAndCopy()
    {
        using (Native n = new Native())
        {
            tagASSEMBLYINFO* list = Entry("A, Version=1.0.0.0");
            list->pNext = Entry("B, Version=1.0.0.0");
            tagASSEMBLYINFO* src = Entry("b, Version=1.0.0.0");
            src->pNext = Entry("C, Version=1.0.0.0");
            Module1.mergeAssemblyInfo(list, src, false);
            Assert.Equal(new[] { "A, Version=1.0.0.0", "B, Version=1.0.0.0", "C, Version=1.0.0.0" }, DisplayNames(list));
            Assert.Equal("A", new string(list->pszName));
            // Merging by name skips B 2.0 because a B is already present; merging by version with
            // true appends it as the fourth entry.
            Module1.mergeAssemblyInfo(list, Entry("B, Version=2.0.0.0"), false);
            Assert.Equal(3, DisplayNames(list).Count);
            Module1.mergeAssemblyInfo(list, Entry("B, Version=2.0.0.0"), true);
            Assert.Equal("B, Version=2.0.0.0", DisplayNames(list)[3]);

            // The lookup ignores case in the display name and returns the matching entry itself,
            // here the third one.
            tagASSEMBLYINFO find = new tagASSEMBLYINFO { pszDisplayName = n.Str("c, version=1.0.0.0") };
            Assert.True(Module1.isAssemblyPresent(list, &find) == list->pNext->pNext);
            find.pszDisplayName = n.Str("D");
            Assert.True(Module1.isAssemblyPresent(list, &find) == null);
            // IsAssemblyNamePresent compares short names case-sensitively, so "c" is not found.
            Assert.True(Module1.IsAssemblyNamePresent(list, "C"));
            Assert.False(Module1.IsAssemblyNamePresent(list, "c"));

            tagTYPELIBINFO tlib = new tagTYPELIBINFO { pszTLibName = n.Str("Lib"), pszTLibGUID = n.Str("{G}"), pszTLibFileName = n.Str("lib.tlb"), TLibversionMajor = 2, TLibLCID = 9 };
            tagASSEMBLYINFO* fromTlb = Module1.copyTypeLibInfoToAssemblyInfo(&tlib);
            Assert.Equal("Lib|{G}|lib.tlb|2|9", new string(fromTlb->pszName) + "|" + new string(fromTlb->pszGuid) + "|" + new string(fromTlb->pszAssemblyFileName) + "|" + fromTlb->versionMajor + "|" + fromTlb->lcid);
            Module1.addAssemblyInfoToTlbInfo(fromTlb, list);
            tagASSEMBLYINFO* copy = Module1.copyAssemblyInfo(fromTlb);
            // The copy owns strings of its own, so its GUID pointer differs from the source's.
            Assert.True(copy->pszGuid != fromTlb->pszGuid);
            Assert.Equal("{G}|A, Version=1.0.0.0|2", new string(copy->pszGuid) + "|" + new string(copy->pszDisplayName) + "|" + copy->versionMajor);
            Assert.True(Module1.copyAssemblyInfo(null) == null && Module1.copyTypeLibInfoToAssemblyInfo(null) == null);

            list->szVersion = Module1.MarshalAndCopyStringToAnsi("9.3");
            VeerunNativeMethods.ReferencedAssemblies["A"] = (IntPtr)list;
            // The lookup by "a" finds the entry stored under "A" and returns that entry's
            // szVersion.
            Assert.Equal("9.3", Module1.getReferencedAssemblyDisplayName("a"));
            Assert.Null(Module1.getReferencedAssemblyDisplayName("Z"));
            // The dictionary is cleared before the list is freed, so no later test sees a pointer
            // to freed memory.
            VeerunNativeMethods.ReferencedAssemblies.Clear();
            Assert.True(Module1.freeAssemblyInfoList(list) == null);
            Module1.freeAssemblyInfo(fromTlb);
            Module1.freeAssemblyInfo(copy);
        }
    }

    [Fact]
    public void TypeLibRegistrationFillsAnInteropEntry()
    {
        try
        {
            using (RegistryKey typeLib = Registry.ClassesRoot.CreateSubKey(@"TypeLib\{0B1E5A6C-0000-4000-8000-000000000001}"))
            using (RegistryKey version = typeLib.CreateSubKey("1.a"))
            {
                version.SetValue("", "Sample Library");
                version.SetValue("PrimaryInteropAssemblyName", "Interop.Sample, Version=1.0.0.0");
                version.SetValue("PrimaryInteropAssemblyCodeBase", "file:///tmp/Interop.Sample.dll");
                version.CreateSubKey(@"409\win32").SetValue("", "/tmp/sample.tlb");
                version.CreateSubKey("HELPDIR").SetValue("", "/tmp/help");
                tagASSEMBLYINFO info = default(tagASSEMBLYINFO);
                Assert.True(Module1.getBasicInteropAssemblyInfoFromRegKey(typeLib, &info, 0));
                // The file: code base is expected back as a plain path, the win32 path as the
                // assembly file name, and HELPDIR as the help directory.
                Assert.Equal("1.10 1033 True|Sample Library|Interop.Sample, Version=1.0.0.0|/tmp/Interop.Sample.dll|/tmp/sample.tlb|/tmp/help",
                    info.versionMajor + "." + info.versionMinor + " " + info.lcid + " " + info.isPrimaryInterop + "|" + new string(info.pszDescription) + "|"
                    + new string(info.pszDisplayName) + "|" + new string(info.pszInteropAssemblyFileName) + "|" + new string(info.pszAssemblyFileName) + "|" + new string(info.pszAssemblyHelpDir));
                // A second index gives false: the key has only the one version subkey.
                Assert.False(Module1.getBasicInteropAssemblyInfoFromRegKey(typeLib, &info, 1));
                // info is a stack value, so it goes to freeAssemblyInfoGuts rather than to
                // freeAssemblyInfo, which the heap entries elsewhere use.
                Module1.freeAssemblyInfoGuts(&info);

                // An assembly that references the type library's interop assembly finds its registration.
                tagASSEMBLYINFO* user = Module1.getBasicAssemblyInfoFromFile(EmitPair(Native.TempDir(), "0B1E5A6C-0000-4000-8000-000000000001"));
                Assert.True(Module1.getAdvancedAssemblyInfo(user, true));
                tagASSEMBLYINFO* refs = Module1.getIndirectlyReferencedAssemblyInfos(user, true);
                Assert.Equal("{0B1E5A6C-0000-4000-8000-000000000001}|Sample Library", new string(refs->pszGuid) + "|" + new string(refs->pszDescription));
                Module1.freeAssemblyInfoList(refs);
                Module1.freeAssemblyInfo(user);

                // One whose type library is not registered keeps what its interop assembly tells.
                string dir = Native.TempDir(), file = EmitPair(dir, "0B1E5A6C-0000-4000-8000-000000000002");
                string dep = Path.Combine(dir, Path.GetFileName(file).Replace("User", "Dep"));
                user = Module1.getBasicAssemblyInfoFromFile(file);
                Assert.True(Module1.getAdvancedAssemblyInfo(user, true));
                refs = Module1.getIndirectlyReferencedAssemblyInfos(user, true);
                Assert.Equal(AssemblyName.GetAssemblyName(dep).FullName + "|" + dep, new string(refs->pszDisplayName) + "|" + new string(refs->pszInteropAssemblyFileName));
                Module1.freeAssemblyInfoList(refs);
                Module1.freeAssemblyInfo(user);
            }
        }
        finally
        {
            // The key tree is deleted in finally so that the test key does not stay in the
            // registry when an assertion fails.
            Registry.ClassesRoot.DeleteSubKeyTree(@"TypeLib\{0B1E5A6C-0000-4000-8000-000000000001}");
        }
    }

    [Fact]
    public void DotNetObjectsAndContainersThroughVee2Net()
    {
        using (Native n = new Native())
        {
            Vee2Net vee2Net = Vee2NetWrapper.g_vee2NetWrapper.GetVee2NetObject();
            void* text = n.Handle("text"), stringType = n.Handle(typeof(string)), streamType = n.Handle(typeof(Stream));
            // The flag says whether the handle holds a Type itself (true) or an instance whose
            // type is checked (false); only System.Object counts as unsupported. A string handle
            // asked as a type object also gives false.
            Assert.True(Module1.IsConvertToClrTypeSupported((IUnknown*)text, false));
            Assert.False(Module1.IsConvertToClrTypeSupported((IUnknown*)n.Handle(typeof(object)), true));
            Assert.False(Module1.IsConvertToClrTypeSupported((IUnknown*)text, true));
            // With a null IUnknown, the IDispatch handle is the object whose type is compared.
            Assert.True(Module1.DotNetObjCompareTypes(stringType, null, (IDispatch*)text));
            Assert.False(Module1.DotNetObjCompareTypes(streamType, (IUnknown*)text, null));
            Assert.Equal("System.String", Native.Take(Module1.DotNetObjGetTypeName(n.Str("Decl"), n.Str("Refl"), (IUnknown*)text, null)));
            // With neither interface given, the declared type name "Decl" comes back.
            Assert.Equal("Decl", Native.Take(Module1.DotNetObjGetTypeName(n.Str("Decl"), n.Str("Refl"), null, null)));
            Assert.True(Module1.CastComObjToDotNetObj((IUnknown*)text, stringType));
            Assert.False(Module1.CastComObjToDotNetObj((IUnknown*)text, streamType));
            IUnknown* unknown = Module1.GetIUnknownFromDotNetType(stringType), objectUnknown = Module1.GetIUnknownFromDotNetType(n.Handle(typeof(object)));
            Assert.True(Module1.IsConvertToClrTypeSupported(unknown, true));
            Assert.False(Module1.IsConvertToClrTypeSupported(objectUnknown, true));
            // Each IUnknown from GetIUnknownFromDotNetType is released here through
            // ReleaseWWGCHandlePointer.
            Module1.ReleaseWWGCHandlePointer(unknown);
            Module1.ReleaseWWGCHandlePointer(objectUnknown);
            Assert.True(Module1.GetIUnknownFromDotNetType(null) == null);

            Assert.True(Module1.ShowDotNetObjPropertyDialog(text, n.Str("myText")));
            // The property-dialog call is checked through Vee2Net's ShownPropertyDialogs list,
            // which holds the object and the name.
            Assert.Equal(((object)"text", "myText"), vee2Net.ShownPropertyDialogs.Last());
            // A handle whose target is null gives false, and so does a null handle.
            Assert.False(Module1.ShowDotNetObjPropertyDialog(n.Handle(null), n.Str("none")));
            Assert.False(Module1.ShowDotNetObjPropertyDialog(null, n.Str("x")));

            Button button = new Button { Size = new Size(30, 20) };
            void* container = Module1.createDotNetContainerControl(), control = n.Handle(button);
            // The container is a Panel held as a COM IUnknown, so the test gets the Panel back to
            // check its parent and its size.
            Panel panel = (Panel)Marshal.GetObjectForIUnknown((IntPtr)container);
            Assert.True(Module1.addDotNetControlToContainer(container, control));
            Assert.Same(panel, button.Parent);
            int w, h;
            // The extent is written back through the two int pointers.
            Module1.getDotNetControlExtent(control, &w, &h);
            Assert.Equal(new Size(30, 20), new Size(w, h));
            Module1.updateDotNetControlExtent(container, control);
            Assert.Equal(button.Size, panel.Size);
            Module1.setDotNetControlDesignMode(true);
            Assert.True(vee2Net.ControlDesignMode);
            Assert.True(Module1.removeDotNetControlFromContainer(container, control));
            // The second removal gives false because the button is no longer in the panel's
            // controls.
            Assert.False(Module1.removeDotNetControlFromContainer(container, control));
            Assert.False(Module1.addDotNetControlToContainer(null, control));
            Module1.disposeDotNetControl(control);
            Assert.True(button.IsDisposed);
            MemoryStream stream = new MemoryStream();
            Module1.tryDisposeDotNetObject(n.Handle(stream));
            // A disposed MemoryStream reports CanRead false, which shows that the dispose reached
            // it.
            Assert.False(stream.CanRead);
            Module1.releaseDotNetContainerControl(container);

            Module1.Vee2NetWrapperReleaseVee2NetObject();
            // After the release, GetVee2NetObject returns a different object.
            Assert.NotSame(vee2Net, Vee2NetWrapper.g_vee2NetWrapper.GetVee2NetObject());
        }
    }
}
