using System.Collections.Generic;
using System.Xml.Serialization;
using System.Data;
using System.Xml;
using System.Xml.Xsl;
using System.IO;
using System.Linq;
using System.Reflection;

using Lorletor.Utils;
using static Lorletor.Utils.Cultures;

namespace Lorletor.Reports {
   /// <summary>
   /// One instance is deserialized from each XML file in the reports directory; Name comes from the
   /// file name, not from the file content.
   /// </summary>
   public class ReportConfiguration {
      private string title;
      public string DataTemplate;
      public string Transformation;
      public string ContentType;
      public string Extension;
      public string Description;
      public bool SaveAs;
      public string Name;
      [XmlArrayItem("Tag")]
      public List<string> Tags;
      public bool Open = true;

      private static string appDir = new FileInfo(Assembly.GetEntryAssembly().Location).DirectoryName;

      public string Title {
         get { return title; }
         set { title = value; }
      }

      /// <summary>
      /// Load all report configurations found in the reports directory.
      /// </summary>
      /// <returns>Returns a collection of reports representing configured reports available</returns>
      public static List<ReportConfiguration> AvailableReports() {
         // Only the first subdirectory matching ReportsDir is read, and not recursively; if none
         // exists, indexing [0] throws.
         FileInfo[] xmlFiles = new DirectoryInfo(appDir).GetDirectories(Properties.Settings.Default.ReportsDir)[0].GetFiles("*.xml");
         var oResult = new List<ReportConfiguration>();
         foreach (var file in xmlFiles) {
            var doc = new XmlDocument();
            doc.Load(file.FullName);
            // Translation runs before deserialization, so the fields receive the translated text.
            ResourceTranslate(doc.DocumentElement);
            var report = Reflection.CreateXmlObject<ReportConfiguration>(doc);
            report.Name = Path.GetFileNameWithoutExtension(file.Name);
            oResult.Add(report);
         }

         // The InterfaceHistory report is moved to the end of the list; the other reports keep
         // file order.
         var history = oResult.FirstOrDefault(r => r.Name.EqualsI("InterfaceHistory"));
         if (history != null) {
            oResult.Remove(history);
            oResult.Add(history);
         }
         return oResult;
      }

      /// <summary>
      /// Generate a report into the given file.
      /// </summary>
      /// <param name="db">Database connection to read</param>
      /// <param name="filename">File to write the report to</param>
      /// <param name="binder">Source of the parameter values</param>
      /// <param name="dataSource">Any data sent in from the main program not defined in the data template</param>
      public void Build(IDbConnection db, string filename, ReportDataTemplate.BindSource binder, object dataSource) {
         // Template and stylesheet load before the file is opened, so a load failure leaves an
         // existing output file untouched.
         var template = GetDataTemplate();
         var trans = GetTransformation();
         // FileMode.Create truncates an existing file; a failure during Build leaves a partial
         // file behind.
         using (var output = new FileStream(filename, FileMode.Create)) {
            template.Build(db, trans, binder, output, dataSource);
         }
      }

      /// <summary>
      /// Deserialize the data template linked to this configuration.
      /// </summary>
      public ReportDataTemplate GetDataTemplate() {
         string path = Path.Combine(appDir, Properties.Settings.Default.ReportsDirData, DataTemplate + ".xml");
         return ReportDataTemplate.Load(path);
      }

      /// <summary>
      /// Deserialize the XSL transformation linked to this report configuration.
      /// </summary>
      /// <returns>Applied XSLT to the resource / report.</returns>
      public XslCompiledTransform GetTransformation() {
         // A null Transformation means the raw report XML is written; the template's Build checks
         // for null.
         if (Transformation != null) {
            var result = new XslCompiledTransform();
            var xml = new XmlDocument();
            string fn = Path.Combine(appDir, Properties.Settings.Default.ReportsDirTrans, Transformation + ".xslt");
            xml.Load(fn);
            // The stylesheet is translated before it is compiled, so translated text is fixed into
            // the compiled transform.
            ResourceTranslate(xml.DocumentElement);

            result.Load(xml);
            return result;
         }
         return null;
      }

   }
}
