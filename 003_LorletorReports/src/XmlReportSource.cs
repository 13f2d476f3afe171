using System.Xml;

namespace Lorletor.Reports {
   // implemented by classes named in a Function data source, adding their data to the report.
   public interface XmlReportSource {
      /// <summary>
      /// Appends data under node; name is the data source's Element attribute.
      /// </summary>
      void AddData(XmlNode node, string name, object dataSource);
   }
}
