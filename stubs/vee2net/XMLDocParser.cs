// Stand-in for VEE's vee2net XMLDocParser: a member's <summary> from a compiler-written XML documentation file.
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Agilent.Vee.Vee2Net
{
    public class XMLDocParser
    {
        public string Query(string xmlDocFile, IntPtr memberHandle)
        {
            string id = DocId((MemberInfo)AssemblyReflector.Target(memberHandle));
            XElement summary = XDocument.Load(xmlDocFile).Descendants("member")
                .FirstOrDefault(e => (string)e.Attribute("name") == id)?.Element("summary");
            return summary == null ? null : Regex.Replace(summary.Value.Trim(), @"\s+", " ");
        }

        // The documentation ID of a member, e.g. "M:Ns.Type.Method(System.Int32)", "M:Ns.Type.#ctor", "P:Ns.Type.Name".
        static string DocId(MemberInfo m)
        {
            if (m is Type t)
                return "T:" + TypeId(t);
            string prefix = m is MethodBase ? "M:" : m is PropertyInfo ? "P:" : m is FieldInfo ? "F:" : "E:";
            string name = m is ConstructorInfo c ? (c.IsStatic ? "#cctor" : "#ctor") : m.Name.Replace('.', '#');
            if (m is MethodInfo mi && mi.IsGenericMethodDefinition)
                name += "``" + mi.GetGenericArguments().Length;
            ParameterInfo[] ps = m is MethodBase mb ? mb.GetParameters() : m is PropertyInfo p ? p.GetIndexParameters() : new ParameterInfo[0];
            string args = ps.Length == 0 ? "" : "(" + string.Join(",", ps.Select(x => TypeId(x.ParameterType))) + ")";
            return prefix + TypeId(m.DeclaringType) + "." + name + args;
        }

        static string TypeId(Type t)
        {
            if (t.IsByRef)
                return TypeId(t.GetElementType()) + "@";
            if (t.IsArray)
                return TypeId(t.GetElementType()) + (t.GetArrayRank() == 1 ? "[]" : "[" + string.Join(",", Enumerable.Repeat("0:", t.GetArrayRank())) + "]");
            if (t.IsGenericParameter)
                return (t.DeclaringMethod != null ? "``" : "`") + t.GenericParameterPosition;
            if (t.IsGenericType && !t.IsGenericTypeDefinition)
            {
                Type d = t.GetGenericTypeDefinition();
                string name = (d.FullName ?? d.Name).Replace('+', '.');
                return name.Substring(0, name.LastIndexOf('`')) + "{" + string.Join(",", t.GetGenericArguments().Select(TypeId)) + "}";
            }
            return (t.FullName ?? t.Name).Replace('+', '.');
        }
    }
}
