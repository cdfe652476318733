// Stand-in for VEE's vee2net AssemblyReflector: assembly, type, member and object queries by System.Reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Agilent.Vee.Vee2Net;
using Agilent.Vee.Vee2NetInterop;

public class AssemblyReflector : MarshalByRefObject
{
    const BindingFlags AllPublic = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;
    static readonly Type[] VeeTypes = { typeof(int), typeof(double), typeof(string), typeof(bool), typeof(object) };

    // Assemblies this reflector loaded, in load order.
    public List<Assembly> LoadedAssemblies { get; } = new List<Assembly>();
    public ArrayList UnresolvedAssemblies { get; } = new ArrayList();

    internal static object Target(IntPtr handle) => GCHandle.FromIntPtr(handle).Target;
    internal static IntPtr NewHandle(object o) => GCHandle.ToIntPtr(GCHandle.Alloc(o));

    public void FreeGCHandle(IntPtr handle) => GCHandle.FromIntPtr(handle).Free();

    // ---- assemblies ----

    public ManagedAssemblyInfo QueryBasicAssemblyInfoFromFile(string file) => Info(Assembly.ReflectionOnlyLoadFrom(file), file);

    public void LoadAssembly(string displayName, string path) => Load(displayName, path);

    public ManagedAssemblyInfo QueryAdvancedAssemblyInfo(string displayName, string fileName)
    {
        Assembly a = Load(displayName, fileName);
        ManagedAssemblyInfo mai = Info(a, a.Location);
        Type[] types = a.GetExportedTypes();
        foreach (string ns in types.Where(t => !string.IsNullOrEmpty(t.Namespace)).Select(t => t.Namespace.Split('.')[0]).Distinct().OrderBy(s => s, StringComparer.Ordinal))
            mai.TopLevelNamespaces.Add(ns);
        foreach (Type t in types)
            (t.IsInterface ? mai.InterfaceTypes : t.IsValueType ? mai.StructTypes : mai.ClassTypes).Add(NewHandle(t));
        return mai;
    }

    public ManagedAssemblyInfo[] QueryBasicReferencedAssemblyInfos(string displayName, bool isIVICOM)
    {
        var infos = new List<ManagedAssemblyInfo>();
        foreach (AssemblyName r in Load(displayName, null).GetReferencedAssemblies())
        {
            Assembly a;
            try { a = Assembly.Load(r); }
            catch (Exception) { a = Probe(r.FullName); }
            if (a == null)
                continue;
            ManagedAssemblyInfo mai = Info(a, a.Location);
            if (!isIVICOM || mai.Guid != null)
                infos.Add(mai);
        }
        return infos.ToArray();
    }

    public void InstallResolveEventHandler(string displayName)
    {
        UnresolvedAssemblies.Clear();
        AppDomain.CurrentDomain.AssemblyResolve -= OnAssemblyResolve;
        AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
    }

    public void UninstallResolveEventHandler() => AppDomain.CurrentDomain.AssemblyResolve -= OnAssemblyResolve;

    Assembly OnAssemblyResolve(object sender, ResolveEventArgs args) => Probe(args.Name);

    // Looks for <simple name>.dll/.exe beside the loaded assemblies and in the app base; records a miss.
    Assembly Probe(string name)
    {
        string simple = new AssemblyName(name).Name;
        var dirs = LoadedAssemblies.Select(a => Path.GetDirectoryName(a.Location)).Append(AppDomain.CurrentDomain.BaseDirectory);
        string file = dirs.SelectMany(d => new[] { ".dll", ".exe" }.Select(ext => Path.Combine(d, simple + ext))).FirstOrDefault(File.Exists);
        if (file != null)
            return Assembly.LoadFrom(file);
        if (!UnresolvedAssemblies.Contains(name))
            UnresolvedAssemblies.Add(name);
        return null;
    }

    // The assembly with that display name if already loaded, else loaded from path (when it exists) or by name.
    Assembly Load(string displayName, string path)
    {
        Assembly a = LoadedAssemblies.Concat(AppDomain.CurrentDomain.GetAssemblies())
            .FirstOrDefault(x => string.Equals(x.FullName, displayName, StringComparison.OrdinalIgnoreCase));
        if (a == null)
            a = !string.IsNullOrEmpty(path) && File.Exists(path) ? Assembly.LoadFrom(path) : Assembly.Load(displayName);
        if (!LoadedAssemblies.Contains(a))
            LoadedAssemblies.Add(a);
        return a;
    }

    static ManagedAssemblyInfo Info(Assembly a, string file)
    {
        var mai = new ManagedAssemblyInfo { Name = a.GetName().Name, DisplayName = a.FullName, FileName = file };
        mai.Description = new[] { Attr(a, typeof(AssemblyDescriptionAttribute)), Attr(a, typeof(AssemblyTitleAttribute)) }.FirstOrDefault(s => !string.IsNullOrEmpty(s));
        mai.IsPrimaryInterop = Attr(a, typeof(PrimaryInteropAssemblyAttribute)) != null;
        string guid = Attr(a, typeof(GuidAttribute));
        // Type libraries are registered under the braced form of their GUID.
        if ((mai.IsPrimaryInterop || Attr(a, typeof(ImportedFromTypeLibAttribute)) != null) && guid != null)
            mai.Guid = "{" + guid + "}";
        return mai;
    }

    // The first string argument of the assembly's attribute ("" when it has none), null when absent.
    // CustomAttributeData works for reflection-only assemblies too.
    static string Attr(Assembly a, Type attribute) => CustomAttributeData.GetCustomAttributes(a)
        .Where(d => d.Constructor.DeclaringType.FullName == attribute.FullName)
        .Select(d => d.ConstructorArguments.Select(c => c.Value as string).FirstOrDefault() ?? "").FirstOrDefault();

    // ---- types and members ----

    public string GetTypeNameFromTypeIntPtr(IntPtr typeHandle) => ((Type)Target(typeHandle)).FullName;

    public string GetAssemblyQualifiedTypeName(string typeName, string assemblyDisplayName) =>
        Load(assemblyDisplayName, null).GetType(typeName)?.AssemblyQualifiedName;

    public ArrayList QueryAssemblyBrowseInfo(IntPtr typeHandle)
    {
        var type = (Type)Target(typeHandle);
        var list = new ArrayList();
        var members = type.GetMembers(AllPublic).Where(m => m.DeclaringType != typeof(object)
            && (m is ConstructorInfo c && !c.IsStatic || m is MethodInfo mi && !mi.IsSpecialName || m is FieldInfo f && !f.IsSpecialName
                || m is PropertyInfo || m is EventInfo));
        foreach (MemberInfo m in members.OrderBy(m => Name(m), StringComparer.Ordinal))
            list.Add(new ManagedBrowseInfo { Name = Name(m), MemberInfo = NewHandle(m), MemberKind = Kind(m) });
        return list;
    }

    static string Name(MemberInfo m) => m is ConstructorInfo ? m.DeclaringType.Name : m.Name;

    static MemberKind Kind(MemberInfo m)
    {
        MemberKind k;
        if (m is ConstructorInfo)
            k = MemberKind.Constructor;
        else if (m is MethodInfo)
            k = MemberKind.Method;
        else if (m is FieldInfo f)
            k = f.IsLiteral && f.DeclaringType.IsEnum ? MemberKind.Enum : MemberKind.Field;
        else if (m is EventInfo)
            k = MemberKind.Event;
        else
        {
            var p = (PropertyInfo)m;
            k = (p.GetGetMethod() != null ? MemberKind.Readable : 0) | (p.GetSetMethod() != null ? MemberKind.Writable : 0)
                | (p.PropertyType.IsArray ? MemberKind.Array : 0);
        }
        return IsStatic(m) ? k | MemberKind.Static : k;
    }

    static bool IsStatic(MemberInfo m) => m is FieldInfo f ? f.IsStatic : m is MethodBase b ? b.IsStatic
        : m is PropertyInfo p ? (p.GetGetMethod() ?? p.GetSetMethod()).IsStatic : ((EventInfo)m).GetAddMethod().IsStatic;

    // The type a member produces: field/property type, return type, event handler type, or the constructed type.
    static Type MemberType(MemberInfo m) => m is FieldInfo f ? f.FieldType : m is PropertyInfo p ? p.PropertyType
        : m is MethodInfo mi ? mi.ReturnType : m is EventInfo e ? e.EventHandlerType : m.DeclaringType;

    public string QueryMemberString(IntPtr member, MemberKind kind, bool withTypes)
    {
        var m = (MemberInfo)Target(member);
        if (m is MethodBase mb)
        {
            var ps = mb.GetParameters().Select(p => withTypes ? p.ParameterType.Name + " " + p.Name : p.Name);
            string ret = withTypes && mb is MethodInfo mi ? mi.ReturnType.Name + " " : "";
            return ret + Name(m) + "(" + string.Join(", ", ps) + ")";
        }
        return withTypes ? MemberType(m).Name + " " + m.Name : m.Name;
    }

    public string QueryMemberType(IntPtr member)
    {
        Type t = MemberType((MemberInfo)Target(member));
        return t.FullName ?? t.Name;
    }

    // The member's kind and its MemberInfo always agree, so the MemberInfo decides.
    public string QueryMemberTypeString(IntPtr member, MemberKind kind) => QueryMemberType(member);

    public string QueryDeclaringType(IntPtr member) => ((MemberInfo)Target(member)).DeclaringType.FullName;

    // One line per parameter whose type VEE has no counterpart for, converting it to that .NET type.
    public string AddVariantSupportFunctions(IntPtr methodOrCtor)
    {
        var sb = new StringBuilder();
        foreach (ParameterInfo p in ((MethodBase)Target(methodOrCtor)).GetParameters())
        {
            Type t = p.ParameterType.IsByRef ? p.ParameterType.GetElementType() : p.ParameterType;
            if (!VeeTypes.Contains(t.IsArray ? t.GetElementType() : t))
                sb.Append(p.Name + " = asClrType(" + p.Name + ", \"" + (t.FullName ?? t.Name) + "\")\n");
        }
        return sb.ToString();
    }

    // ---- object values (watch window) ----

    static IEnumerable<MemberInfo> DataMembers(Type t) => t.GetFields(BindingFlags.Public | BindingFlags.Instance).Cast<MemberInfo>()
        .Concat(t.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.GetGetMethod() != null && p.GetIndexParameters().Length == 0));

    static MemberInfo Find(object o, string name) => o == null ? null : DataMembers(o.GetType()).FirstOrDefault(m => m.Name == name);

    static object ValueOf(MemberInfo m, object o) => m is FieldInfo f ? f.GetValue(o) : ((PropertyInfo)m).GetValue(o, null);

    static string Text(object value) => value?.ToString() ?? "";

    public ArrayList GetDotNetObjectPropertiesFromNativeInterface(IntPtr objHandle)
    {
        object o = Target(objHandle);
        var list = new ArrayList();
        foreach (MemberInfo m in DataMembers(o.GetType()))
        {
            string value;
            try { value = Text(ValueOf(m, o)); }
            catch (TargetInvocationException) { value = ""; }
            list.Add(new[] { m.Name, MemberType(m).FullName, value });
        }
        return list;
    }

    public string GetValueFromDotNetObject(IntPtr objHandle, string path, string separator)
    {
        object o = Target(objHandle);
        foreach (string part in path.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries))
        {
            MemberInfo m = Find(o, part);
            if (m == null)
                return null;
            o = ValueOf(m, o);
        }
        return Text(o);
    }

    public int SetValueToDotNetObject(IntPtr objHandle, string fieldName, string newValue)
    {
        object o = Target(objHandle);
        MemberInfo m = Find(o, fieldName);
        if (m is FieldInfo f && !f.IsInitOnly && !f.IsLiteral)
            f.SetValue(o, Convert(newValue, f.FieldType));
        else if (m is PropertyInfo p && p.GetSetMethod() != null)
            p.SetValue(o, Convert(newValue, p.PropertyType), null);
        else
            return -1;
        return 0;
    }

    static object Convert(string s, Type t) => t.IsEnum ? Enum.Parse(t, s) : System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);

    public string[] GetEnumNames(IntPtr objHandle, string fieldName)
    {
        MemberInfo m = Find(Target(objHandle), fieldName);
        return m != null && MemberType(m).IsEnum ? Enum.GetNames(MemberType(m)) : null;
    }
}
