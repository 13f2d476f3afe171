using System.Data;

namespace Lorletor.Reports {
   // interface for reports to extract numaric and string keys with display values and return then as a data table
   public interface XmlReportChoice {
      /// <summary>
      /// Each row of the returned table is one choice; no column names are fixed here.
      /// </summary>
      DataTable GetChoices();
   }
}
