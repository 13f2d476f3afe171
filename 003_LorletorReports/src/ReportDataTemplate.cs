/*
 * Reads a report data template from XML and builds report data from it. Load deserializes the
 * template and merges in the entries of any template it inherits from. Build calls LoadDataFromDB,
 * where each data source appends its results under a single Report root. Select sources run SQL
 * through AddCommand, and Function sources hand off to an XmlReportSource created by reflection.
 * The finished document is either saved as-is or run through an XSLT, with every BindSource key
 * passed to it as a stylesheet parameter.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Data;
using System.Xml;
using System.Xml.Xsl;
using System.IO;
using System.Linq;

using Lorletor.Utils;
using static Lorletor.Utils.Cultures;

namespace Lorletor.Reports {
   public class ReportDataTemplate {
      /// <summary>
      /// Names a template file in the same directory, without its .xml extension, whose parameters
      /// and selects Load merges into this one.
      /// </summary>
      [XmlAttribute("inherit")] public string inherit;
      /// <summary>
      /// Specifies how to handle non-printing unicode characters in Char and String Data Types 
      /// (ex. Line and Paragraph Separators)
      /// </summary>
      [XmlAttribute("nonprintingchars")] public NonPrintingCharAction nonPrintingChars;

      /// <summary>
      /// Sources run in Selects order, so their elements appear under Report in that order.
      /// ResourceTranslate runs once after every source, so it covers data from all of them.
      /// </summary>
      public XmlDocument LoadDataFromDB(IDbConnection db, BindSource binder, object dataSource) {
         XmlDocument reportData = new XmlDocument();
         reportData.AppendChild(reportData.CreateElement("Report"));

         foreach (DataSource source in Selects) {
            source.AddTo(reportData, db, binder, dataSource);
         }
         ResourceTranslate(reportData.DocumentElement, nonPrintingChars);

         return reportData;
      }

      /// <summary>
      /// Extract the report data and write it to <paramref name="output"/>, transformed when a transformation is given.
      /// </summary>
      public void Build(IDbConnection db, XslCompiledTransform trans, BindSource binder, Stream output, object dataSource) {
         var reportData = LoadDataFromDB(db, binder, dataSource);
         // With no transformation, the untransformed Report document is written to output.
         if (trans == null) {
            reportData.Save(output);
            return;
         }
         // The writer takes the stylesheet's OutputSettings, so the output method and encoding
         // declared in the XSLT are used.
         var xml = XmlWriter.Create(output, trans.OutputSettings);
         var argumentList = new XsltArgumentList();
         // Each key is passed with an empty namespace URI, so the stylesheet can read it through
         // an xsl:param of the same name.
         foreach (var key in binder.AllKeys) {
            argumentList.AddParam(key, "", binder[key]);
         }
         trans.Transform(reportData, argumentList, xml);
      }

      /// <summary>
      /// Replace control characters other than carriage return, line feed and tab with spaces.
      /// </summary>
      protected static string xFilterData(string data) {
         if (data.Any(r => (r < ' '))) {
            char[] chars = new char[data.Length];
            for (int jx = 0; jx < data.Length; jx++) {
               if (data[jx] < ' ' && data[jx] != '\r' && data[jx] != '\n' && data[jx] != '\t')

                  chars[jx] = ' ';
               else
                  chars[jx] = data[jx];
            }
            return new string(chars);
         } else
            return data;
      }

      /// <summary>
      /// Run an sql query adding the result set to the data source as semi-structured data in <paramref name="doc"/>.
      /// </summary>
      /// <param name="doc">XMl data source to hold extracted data.</param>
      /// <param name="cmd">Command to extract data and convert it to <see cref="XmlNode"/> form for the template.</param>
      /// <param name="recordsName">XSLT name that will encapsulate the collection of records</param>
      /// <param name="recordName">XSLT encapsulate each record held by the returned collection</param>
      public static void AddCommand(XmlDocument doc, IDbCommand cmd, string recordsName, string recordName) {
         // One recordsName element goes under the root, with one recordName child per row and one
         // child per column named after that column. Rows with columns Id and Name give
         // <Orders><Order><Id/><Name/></Order>...</Orders>.
         var recordsNode = doc.DocumentElement.AppendChild(doc.CreateElement(recordsName));
         using (var reader = cmd.ExecuteReader()) {
            while (reader.Read()) {
               var recordNode = recordsNode.AppendChild(doc.CreateElement(recordName));
               for (int ix = 0; ix < reader.FieldCount; ++ix) {
                  var fieldNode = recordNode.AppendChild(doc.CreateElement(reader.GetName(ix)));
                  // A DBNull value's ToString is an empty string, so null columns become empty
                  // elements.
                  var value = reader[ix].ToString();
                  // Values starting with "<" are tried as XML. On success, the parsed root is
                  // imported as real markup with its xsi and xsd namespace declarations removed.
                  // If parsing fails, the value falls back to filtered text like any other value.
                  if (value.StartsWith("<")) {
                     try {
                        var doc2 = new XmlDocument();
                        doc2.LoadXml(value);
                        doc2.DocumentElement.RemoveAttribute("xmlns:xsi");
                        doc2.DocumentElement.RemoveAttribute("xmlns:xsd");
                        doc2.Prefix = "";
                        fieldNode.AppendChild(doc.ImportNode(doc2.DocumentElement, true));
                     } catch {
                        fieldNode.AppendChild(doc.CreateTextNode(xFilterData(value)));
                     }
                  } else {
                     fieldNode.AppendChild(doc.CreateTextNode(xFilterData(value)));
                  }
               }
            }
         }
      }

      /// <summary>
      /// Loads a saved report template from the file system.
      /// </summary>
      /// <param name="path">path to the template</param>
      /// <returns>Returns a populated report template.</returns>
      public static ReportDataTemplate Load(string path) {

         var doc = new XmlDocument();
         doc.Load(path);
         ResourceTranslate(doc.DocumentElement);
         var result = Reflection.CreateXmlObject<ReportDataTemplate>(doc);

         // The base template is loaded through Load, so it has already merged its own base. A base
         // entry is appended only when no entry of the same name exists here, so this template's
         // definitions win. For example, own parameters A and B plus base parameters B and C give
         // A, B (own), C.
         if (result.inherit != null) {
            var b = Load(Path.GetDirectoryName(path) + Path.DirectorySeparatorChar + result.inherit + ".xml");
            foreach (var p in b.Parameters) {
               bool found = false;
               foreach (var p2 in result.Parameters) {
                  if (p2.name == p.name) {
                     found = true;
                     break;
                  }
               }
               if (!found) result.Parameters.Add(p);
            }
            foreach (var p in b.Selects) {
               bool found = false;
               foreach (var p2 in result.Selects) {
                  if (p2.Name == p.Name) {
                     found = true;
                     break;
                  }
               }
               if (!found) result.Selects.Add(p);
            }
         }
         return result;
      }

      /// <summary>
      /// A collection of report parameters.
      /// </summary>
      [XmlArrayItem("SQL", typeof(SqlParameter))]
      [XmlArrayItem("Function", typeof(ChoiceFunction))]
      [XmlArrayItem("Fixed", typeof(Fixed))]
      [XmlArrayItem("DateTime", typeof(DateTimeParam))]
      [XmlArrayItem("CheckBox", typeof(CheckBox))]
      public List<Parameter> Parameters = new List<Parameter>();

      /// <summary>
      /// A collection of SQL queries and functions supplying the report data.
      /// </summary>
      [XmlArrayItem("Select", typeof(Select))]
      [XmlArrayItem("Function", typeof(Function))]
      public List<DataSource> Selects = new List<DataSource>();

      /// <summary>
      /// The element names listed on Parameters (SQL, Function, Fixed, DateTime, CheckBox) choose
      /// which subclass is deserialized. name is the key that inheritance merging uses.
      /// </summary>
      public abstract class Parameter {
         [XmlAttribute] public string name;
         [XmlAttribute] public string label;
      }

      public class SqlParameter : Parameter {
         [XmlText] public string sql;
         [XmlAttribute("default")] public string defaultValue;
      }

      public class DateTimeParam : Parameter {
         [XmlAttribute("default")] public string defaultValue;
      }

      public class CheckBox : Parameter {
         [XmlAttribute("checked")] public bool defaultValue;
      }

      public class ChoiceFunction : Parameter {
         [XmlAttribute("call")] public string call;
         [XmlAttribute("display")] public string display;
         [XmlAttribute("value")] public string value;
      }

      public class Fixed : Parameter {
         [XmlText] public string value;
      }

      /// <summary>
      /// Name is the merge key during inheritance and the name of the container element. Element
      /// names each record for a Select, and is passed to the source for a Function.
      /// </summary>
      public abstract class DataSource {
         [XmlAttribute("name")] public string Name;
         [XmlAttribute("element")] public string Element;

         public abstract void AddTo(XmlDocument doc, IDbConnection db, BindSource binder, object dataSource);
      }

      public class Select : DataSource {
         [XmlAttribute("SQL")] public string SQL;
         public Bind[] Binds;

         public override void AddTo(XmlDocument doc, IDbConnection db, BindSource binder, object dataSource) {
            using (var cmd = db.CreateCommand()) {
               cmd.CommandText = SQL;
               int ix = 0;
               if (Binds != null) {
                  // Binds are sorted in place by their bind number, and each is named with its
                  // position after sorting. Binds x (bind 2) and y (bind 1) become y_0 and x_1.
                  // Array.Sort is not stable, so binds with equal numbers have no fixed order.
                  // Each value is read from binder by the bind's name.
                  Array.Sort(Binds, Bind.Sort);
                  foreach (var b in Binds) {
                     Database.AddParameter(cmd, b.name + "_" + ix.ToString(), binder[b.name]);
                     ix++;
                  }
               }
               AddCommand(doc, cmd, Name, Element);
            }
         }

         public class Bind {
            [XmlAttribute("name")] public string name;
            [XmlAttribute("bind")] public int bind;

            public static int Sort(Bind a, Bind b) {
               return Comparer<int>.Default.Compare(a.bind, b.bind);
            }
         }
      }

      public class Function : DataSource {
         [XmlAttribute("call")] public string Call;

         public override void AddTo(XmlDocument doc, IDbConnection db, BindSource binder, object dataSource) {
            // Call names a type that must implement XmlReportSource. A container element called
            // Name is added to the root, and the source fills it, receiving Element and the
            // caller's dataSource.
            var source = Reflection.CreateObject<XmlReportSource>(Call);
            var node = doc.DocumentElement.AppendChild(doc.CreateElement(Name));
            source.AddData(node, Element, dataSource);
         }
      }

      /// <summary>
      /// Supplies parameter values by name to Select binds. AllKeys lists the names passed to the
      /// stylesheet in Build.
      /// </summary>
      public interface BindSource {
         object this[string name] { get; }
         List<string> AllKeys { get; }
         void AddParam(Parameter p);
      }
   }
}
