/*
 * Finds and creates types by name from the assemblies in the program's folder. InitReflection must
 * set that folder first. CodeAssemblies loads the folder's dll and exe files once and caches them,
 * and FindType, ImplementorsOf and the Create methods search that cache. XML helpers round-trip
 * objects through XmlSerializer and can choose the target type from the root element name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;

namespace Lorletor.Utils
{
	public class Reflection
	{
		/// <summary>
		/// File names that CodeAssemblies never loads.
		/// </summary>
		public static readonly string[] IGNORE_ASSES = {
			"BouncyCastle.Crypto.dll",
			"Ionic.Zip.dll",
			"Xceed.Wpf.AvalonDock.dll",
			"Xceed.Wpf.AvalonDock.Themes.Aero.dll",
			"Xceed.Wpf.AvalonDock.Themes.Metro.dll",
			"Xceed.Wpf.AvalonDock.Themes.VS2010.dll",
			"Xceed.Wpf.DataGrid.dll",
			"Xceed.Wpf.Toolkit.dll",
		};

		/// <summary>
		/// Accepts either a directory or a file path inside it. The cached assembly list is not
		/// cleared here.
		/// </summary>
		public static void InitReflection(string execAssPath)
		{
			mExecAssPath = Files.sIsDirectory(execAssPath) ? execAssPath : (new FileInfo(execAssPath)).DirectoryName;
		}

		public static List<Assembly> CodeAssemblies()
		{
			if (mExecAssPath == null) throw new Exception("Lorletor.Utils not initiated.");

			// The list is built on the first call only; later calls return the same instance.
			List <Assembly> list = assemblyCacheMyDir;

			if (list == null)
			{
				list = new List<Assembly>();
				SearchOption folderType = SearchOption.TopDirectoryOnly;

				string[] patterns =
				{
					"*.dll",
					"*.exe",
				};

				foreach (string pattern in patterns)
				{
					var files = new DirectoryInfo(mExecAssPath).GetFiles(pattern, folderType);

					foreach (FileInfo file in files)
					{
						
						if (!IGNORE_ASSES.Any(r => r.EqualsI(file.Name)))
						{
							try
							{
								// Loading an assembly may add a second copy. The first loaded
								// assembly with the same full name is used instead, so its types
								// match the ones already in use.
								Assembly ass = Assembly.LoadFrom(file.FullName);

								foreach (Assembly assTest in AppDomain.CurrentDomain.GetAssemblies())
								{
									if (assTest.FullName == ass.FullName)
									{
										ass = assTest;
										break;
									}
								}
                                
								// Assemblies that fail to load or whose types cannot be read are
								// skipped by the empty catch.
								if (ass.GetTypes().Length > 0)
								{
									list.Add(ass);
								}
							}
							catch
							{
							}
						}
					}
				}
			}
			assemblyCacheMyDir = list;
			return list;
		}

		public static string GetEntryAssemblyPath()
		{
			return Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);
		}


		public static BaseType CreateObject<BaseType>(string type) where BaseType : class
		{
			return CreateObject<BaseType>(FindType(type, typeof(BaseType)));
		}
		/// <summary>
		/// Needs a public parameterless constructor, because GetConstructor returns null otherwise.
		/// The as cast returns null when the type is not a BaseType.
		/// </summary>
		public static BaseType CreateObject<BaseType>(Type type) where BaseType : class
		{
			return type.GetConstructor(Type.EmptyTypes).Invoke(null) as BaseType;
		}


		public static BaseType CreateXmlObject<BaseType>(XmlDocument xml) where BaseType : class
		{
			return CreateXmlObject<BaseType>(xml, "{0}");
		}

		/// <summary>
		/// The root element name is put into typeModify to name the type. For example, root "Order"
		/// with "App.{0}" looks up "App.Order". Setting XmlResolver to null stops external
		/// references from being resolved.
		/// </summary>
		public static BaseType CreateXmlObject<BaseType>(XmlDocument xml, string typeModify) where BaseType : class
		{
			using (MemoryStream ms = new MemoryStream())
			{
				xml.Save(ms);
				ms.Seek(0, SeekOrigin.Begin);
				XmlTextReader reader = new XmlTextReader(ms);
				reader.XmlResolver = null;
				reader.MoveToContent();
				XmlSerializer se = new XmlSerializer(FindType(string.Format(typeModify, reader.Name), typeof(BaseType)));
				return se.Deserialize(reader) as BaseType;
			}
		}


		public static BaseType CreateXmlObject<BaseType>(XmlDocument xml, XmlSerializer seriliazer) where BaseType : class
		{
			using (MemoryStream ms = new MemoryStream())
			{
				xml.Save(ms);
				ms.Seek(0, SeekOrigin.Begin);
				XmlTextReader reader = new XmlTextReader(ms);
				reader.XmlResolver = null;
				reader.MoveToContent();
				return (BaseType)seriliazer.Deserialize(reader);
			}
		}

		/// <summary>
		/// The first pass matches the full name through Assembly.GetType. The second pass matches
		/// the simple type name and also accepts baseType itself. Interfaces are compared by simple
		/// name only. Abstract types are never returned.
		/// </summary>
		public static Type FindType(string type, Type baseType)
		{
			List<Assembly> asses = CodeAssemblies();

			foreach (Assembly ass in asses)
			{
				Type t = ass.GetType(type);
				if (t != null && !t.IsAbstract)
				{
					if (t.IsSubclassOf(baseType) || t.GetInterface(baseType.Name) != null)
					{
						return t;
					}
				}
			}

			foreach (Assembly ass in asses)
			{
				Type[] ts = ass.GetTypes();
				foreach (Type t in ts)
				{
					if (t.Name == type && !t.IsAbstract)
					{
						if (t == baseType || t.IsSubclassOf(baseType) || t.GetInterface(baseType.Name) != null)
						{
							return t;
						}
					}
				}
			}

			throw new NotImplementedException(string.Format("{0} type not found", baseType.Name));
		}

		public static Type FindType(string type, Type baseType, Assembly ass)
		{
			Type t = ass.GetType(type);
			if (t != null && !t.IsAbstract)
			{
				if (t.IsSubclassOf(baseType) || t.GetInterface(baseType.Name) != null)
				{
					return t;
				}
			}
			foreach (Type t_ in ass.GetTypes())
			{
				if (t_.Name == type && !t_.IsAbstract)
				{
					if (t_ == baseType || t_.IsSubclassOf(baseType) || t_.GetInterface(baseType.Name) != null)
					{
						return t_;
					}
				}
			}

			throw new NotImplementedException(string.Format("{0} type not found", baseType.Name));
		}

		public static List<Type> ImplementorsOf(Type baseType)
		{
			return ImplementorsOf(new Type[] { baseType });
		}

		/// <summary>
		/// A type must satisfy every base type. An empty collection therefore accepts every
		/// non-abstract type.
		/// </summary>
		public static List<Type> ImplementorsOf(ICollection<Type> baseTypes)
		{
			List<Type> codeClasses = new List<Type>();
			List<Assembly> asses = CodeAssemblies();

			foreach (Assembly ass in asses)
			{
				foreach (Type t in ass.GetTypes())
				{
					if (!t.IsAbstract)
					{
						bool base_ok = true;
						foreach (Type baseType in baseTypes)
						{
							if (t.IsSubclassOf(baseType) || t.GetInterface(baseType.Name) != null)
							{
								continue;
							}
							base_ok = false;
							break;
						}
						if (base_ok)
						{
							if (!codeClasses.Contains(t))
							{
								codeClasses.Add(t);
							}
						}
					}
				}
			}

			return codeClasses;
		}

		public static XmlDocument CreateXmlDocument(object obj)
		{
			MemoryStream ms = new MemoryStream();
			XmlSerializer se = new XmlSerializer(obj.GetType());
			se.Serialize(ms, obj);
            
			ms.Seek(0, SeekOrigin.Begin);
			XmlDocument xml = new XmlDocument();
			xml.Load(ms);

			return xml;
		}

		public static string XmlDocumentElementName<T>() where T : new()
		{
			return CreateXmlDocument(new T()).DocumentElement.Name;
		}

		/// <summary>
		/// Constructor parameter types come from the runtime types of conParams. A type is used
		/// when its field fieldName holds a constant equal to typeid, and the boxed types must
		/// match exactly. Types that lack the field or a matching constructor are skipped by the
		/// catch.
		/// </summary>
		public static BaseType CreateObjectFor<BaseType, TypeIDType>(string fieldName, TypeIDType typeid, params object[] conParams) where BaseType : class
		{
			Type[] types = conParams == null ? Type.EmptyTypes : new Type[conParams.Length];
			if (conParams != null)
			{
				for (int i = 0; i < conParams.Length; i++)
				{
					types[i] = conParams[i].GetType();
				}
			}
			foreach (Type t in ImplementorsOf(new Type[] { typeof(BaseType) }))
			{
				try
				{
					if (t.GetField(fieldName).GetRawConstantValue().Equals(typeid))
					{
						BaseType bt = t.GetConstructor(types).Invoke(conParams) as BaseType;
						if (bt != null)
						{
							return bt;
						}
					}
				}
				catch { }
			}
			throw new NotImplementedException();
		}

		public static object Create(Type type)
		{
			return type.GetConstructor(Type.EmptyTypes).Invoke(null);
		}

		/// <summary>
		/// Filled by CodeAssemblies and never reset.
		/// </summary>
		private static List<Assembly> assemblyCacheMyDir = null;

		private static string mExecAssPath = null;
	}
}
