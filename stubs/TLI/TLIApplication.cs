// Stand-in for the TLI.TLIApplication type-library browser (a COM component absent here). It
// answers from the .NET type of the object it is given: the type is the interface, its assembly the
// library. Collections count from 1, as in COM. Kinds and flags carry the type library's values.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace TLI
{
    [ProgId("TLI.TLIApplication"), ComVisible(true)]
    public class TLIApplication
    {
        public TypeInfo InterfaceInfoFromObject(object o) { return new TypeInfo(o.GetType()); }
        /// <summary>
        /// In this stub the class info is the same TypeInfo as the interface info, whereas TLI's
        /// ClassInfoFromObject answers with the object's coclass, distinct from its default
        /// interface.
        /// </summary>
        public TypeInfo ClassInfoFromObject(object o) { return new TypeInfo(o.GetType()); }
    }

    public class Items<T>
    {
        readonly List<T> list;
        public Items(IEnumerable<T> items) { list = items.ToList(); }
        public int Count { get { return list.Count; } }
        public T Item(object index) { return list[Convert.ToInt32(index) - 1]; }
    }

    public class TypeLibInfo
    {
        readonly Assembly assembly;
        public TypeLibInfo(Assembly a) { assembly = a; }
        public string Name { get { return assembly.GetName().Name; } }
        public Items<TypeInfo> TypeInfos
        {
            get
            {
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                return new Items<TypeInfo>(types.Where(t => !t.IsNested).Select(t => new TypeInfo(t)));
            }
        }
    }

    public class TypeInfo
    {
        const BindingFlags Public = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
        readonly Type type;
        public TypeInfo(Type t) { type = t; }
        public string Name { get { return type.Name; } }
        public TypeLibInfo Parent { get { return new TypeLibInfo(type.Assembly); } }
        // TYPEFLAG_FHIDDEN for a type the library does not export.
        public int AttributeMask { get { return type.IsPublic ? 0 : 0x10; } }
        // TKIND_ENUM, TKIND_RECORD, TKIND_MODULE (static class), TKIND_INTERFACE, TKIND_DISPATCH.
        public int TypeKind
        {
            // A class falls through to 4, TKIND_DISPATCH, so this stub never reports TKIND_COCLASS
            // (5), which TLI gives for a class.
            get { return type.IsEnum ? 0 : type.IsValueType ? 1 : type.IsAbstract && type.IsSealed ? 2 : type.IsInterface ? 3 : 4; }
        }
        public Items<MemberInfo> Members
        {
            get
            {
                var members = new List<MemberInfo>();
                members.AddRange(type.GetFields(Public).Select(f => new MemberInfo(f, 2, 0, f.FieldType, new System.Reflection.ParameterInfo[0])));
                members.AddRange(type.GetProperties(Public).Select(p => new MemberInfo(p, 1, p.CanRead ? 2 : 4, p.PropertyType, p.GetIndexParameters())));
                members.AddRange(type.GetMethods(Public).Where(m => !m.IsSpecialName).Select(m => new MemberInfo(m, 1, 1, m.ReturnType, m.GetParameters())));
                members.AddRange(type.GetEvents(Public).Select(e => new MemberInfo(e, 1, 16, typeof(void), e.EventHandlerType.GetMethod("Invoke").GetParameters())));
                return new Items<MemberInfo>(members);
            }
        }
    }

    public class MemberInfo
    {
        readonly System.Reflection.MemberInfo member;
        readonly Type type;
        readonly System.Reflection.ParameterInfo[] parameters;
        public MemberInfo(System.Reflection.MemberInfo m, int descKind, int invokeKind, Type t, System.Reflection.ParameterInfo[] p)
        {
            member = m; DescKind = descKind; InvokeKind = invokeKind; type = t; parameters = p;
        }
        public string Name { get { return member.Name; } }
        public int DescKind { get; private set; }
        public int InvokeKind { get; private set; }
        // FUNCFLAG_FHIDDEN and VARFLAG_FHIDDEN (both 0x40) for members kept from the editor's lists.
        public int AttributeMask
        {
            get
            {
                var a = (EditorBrowsableAttribute)Attribute.GetCustomAttribute(member, typeof(EditorBrowsableAttribute));
                return a != null && a.State == EditorBrowsableState.Never ? 0x40 : 0;
            }
        }
        public VarTypeInfo ReturnType { get { return new VarTypeInfo(type); } }
        public Items<ParameterInfo> Parameters { get { return new Items<ParameterInfo>(parameters.Select(p => new ParameterInfo(p))); } }
        // A constant's value; an enum member gives its number.
        public object Value
        {
            get
            {
                var f = member as FieldInfo;
                if (f == null || !f.IsLiteral) return DBNull.Value;
                object v = f.GetRawConstantValue();
                return v ?? DBNull.Value;
            }
        }
    }

    public class ParameterInfo
    {
        readonly System.Reflection.ParameterInfo parameter;
        public ParameterInfo(System.Reflection.ParameterInfo p) { parameter = p; }
        public string Name { get { return parameter.Name; } }
        public bool Optional { get { return parameter.IsOptional; } }
        public bool Default { get { return (parameter.Attributes & ParameterAttributes.HasDefault) != 0; } }
        public object DefaultValue { get { return parameter.RawDefaultValue ?? DBNull.Value; } }
        public VarTypeInfo VarTypeInfo { get { return new VarTypeInfo(parameter.ParameterType); } }
    }

    public class VarTypeInfo
    {
        static readonly Dictionary<Type, int> codes = new Dictionary<Type, int> {
            { typeof(void), 24 }, { typeof(short), 2 }, { typeof(int), 3 }, { typeof(float), 4 }, { typeof(double), 5 },
            { typeof(DateTime), 7 }, { typeof(string), 8 }, { typeof(bool), 11 }, { typeof(object), 12 }, { typeof(decimal), 14 },
            { typeof(sbyte), 16 }, { typeof(byte), 17 }, { typeof(ushort), 18 }, { typeof(char), 18 }, { typeof(uint), 19 },
            { typeof(long), 20 }, { typeof(ulong), 21 } };
        readonly Type type;
        public VarTypeInfo(Type t) { type = t; }
        // The type itself with any reference and array stripped.
        Type Base { get { Type t = type.IsByRef ? type.GetElementType() : type; return t.IsArray ? t.GetElementType() : t; } }
        // The VARENUM code: VT_BYREF (0x4000) and VT_ARRAY (0x2000) over the base type's code; 0 for
        // a type of its own, named by TypeInfo.
        public int VarType
        {
            get
            {
                int vt = codes.ContainsKey(Base) ? codes[Base] : 0;
                if (type.IsByRef) vt |= 0x4000;
                if ((type.IsByRef ? type.GetElementType() : type).IsArray) vt |= 0x2000;
                return vt;
            }
        }
        public TypeInfo TypeInfo { get { return new TypeInfo(Base); } }
    }
}
