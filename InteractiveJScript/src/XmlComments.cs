using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace NetMatters
{
	/// <summary>
	/// The XML documentation of a member, read from the documentation file of its assembly: the file
	/// beside the assembly, or else the one of the same name in the doc folder beside the program
	/// (where the build puts the framework's files). ToString gives the inner XML of the member's
	/// entry, or "" when there is none.
	/// </summary>
	public class XmlComments
	{
		static Dictionary<string, XmlDocument> docs = new Dictionary<string, XmlDocument>();
		string sXml = "";

		public XmlComments(MemberInfo mi)
		{
			XmlDocument doc = GetDocument(mi.Module.Assembly);
			if (doc == null) return;
			XmlNode node = doc.SelectSingleNode("/doc/members/member[@name=\"" + GetId(mi) + "\"]");
			if (node != null) sXml = node.InnerXml;
		}

		public override string ToString()
		{
			return sXml;
		}

		static XmlDocument GetDocument(Assembly a)
		{
			string sName = a.GetName().Name;
			if (docs.ContainsKey(sName)) return docs[sName];
			XmlDocument doc = null;
			string sBeside = a.IsDynamic || a.Location.Length == 0 ? "" : Path.ChangeExtension(a.Location, ".xml");
			string sFolder = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "doc"), sName + ".xml");
			foreach (string sFile in new string[] { sBeside, sFolder })
			{
				if (sFile.Length == 0 || !File.Exists(sFile)) continue;
				doc = new XmlDocument();
				doc.Load(sFile);
				break;
			}
			docs[sName] = doc;
			return doc;
		}

		/// <summary>
		/// The member's documentation ID, e.g. "M:System.String.Trim(System.Char[])".
		/// </summary>
		public static string GetId(MemberInfo mi)
		{
			if (mi is Type) return "T:" + TypeName((Type)mi, false);
			string sId = TypeName(mi.DeclaringType, false) + "." + mi.Name.Replace('.', '#');
			ParameterInfo[] a = null;
			switch (mi.MemberType)
			{
				case MemberTypes.Field: return "F:" + sId;
				case MemberTypes.Event: return "E:" + sId;
				case MemberTypes.Property:
					a = ((PropertyInfo)mi).GetIndexParameters();
					sId = "P:" + sId;
					break;
				default:
					MethodBase mb = (MethodBase)mi;
					if (mb.IsGenericMethod) sId += "``" + mb.GetGenericArguments().Length;
					a = mb.GetParameters();
					sId = "M:" + sId;
					break;
			}
			if (a.Length > 0) sId += "(" + string.Join(",", a.Select(p => TypeName(p.ParameterType, true)).ToArray()) + ")";
			if (mi.Name == "op_Implicit" || mi.Name == "op_Explicit") sId += "~" + TypeName(((MethodInfo)mi).ReturnType, true);
			return sId;
		}

		static string TypeName(Type t, bool bParameter)
		{
			if (t.IsByRef) return TypeName(t.GetElementType(), true) + "@";
			if (t.IsPointer) return TypeName(t.GetElementType(), true) + "*";
			if (t.IsArray)
			{
				int iRank = t.GetArrayRank();
				return TypeName(t.GetElementType(), true) + (iRank == 1 ? "[]" : "[" + string.Join(",", Enumerable.Repeat("0:", iRank).ToArray()) + "]");
			}
			if (t.IsGenericParameter) return (t.DeclaringMethod != null ? "``" : "`") + t.GenericParameterPosition;
			string sName = t.IsNested ? TypeName(t.DeclaringType, bParameter) + "." + t.Name : (t.Namespace == null ? "" : t.Namespace + ".") + t.Name;
			if (bParameter && t.IsGenericType)
			{
				int iTick = sName.LastIndexOf('`');
				if (iTick >= 0) sName = sName.Substring(0, iTick);
				sName += "{" + string.Join(",", t.GetGenericArguments().Select(g => TypeName(g, true)).ToArray()) + "}";
			}
			return sName;
		}
	}
}
