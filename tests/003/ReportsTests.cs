/*
 * Tests of the reports library: ReportConfiguration lists report definitions found in a Reports
 * folder and builds one into an output file. The static constructor prepares that folder once for
 * the class. It makes sure an entry assembly exists, copies the test data tree 003/Reports beside
 * it and initialises Reflection, so every test can call AvailableReports directly. Binder supplies
 * named parameter values to Build.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using Lorletor.Reports;
using Lorletor.Utils;
using Mono.Data.Sqlite;
using Xunit;

namespace Lorletor.Tests.Reports
{
    /// <summary>
    /// The reports library as its caller uses it: a Reports folder beside the program, report
    /// configurations listed, one built over an SQLite database.
    /// </summary>
    public class ReportsTests
    {
        // ReportConfiguration finds the Reports folder beside the entry assembly, which the test
        // host lacks: an empty program is made and run once, and the Reports folder copied beside it.
        static ReportsTests()
        {
            if (Assembly.GetEntryAssembly() == null)
            {
                // A unique temporary folder holds the saved host program; it is removed when the
                // AppDomain unloads.
                string dir = Path.Combine(Path.GetTempPath(), "lorletor-host-" + Guid.NewGuid().ToString("N"));
                var ab = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("TestHost"), AssemblyBuilderAccess.Save, Directory.CreateDirectory(dir).FullName);
                var tb = ab.DefineDynamicModule("TestHost", "TestHost.exe").DefineType("Program");
                var main = tb.DefineMethod("Main", MethodAttributes.Public | MethodAttributes.Static, typeof(void), Type.EmptyTypes);
                main.GetILGenerator().Emit(OpCodes.Ret);
                tb.CreateType();
                ab.SetEntryPoint(main);
                ab.Save("TestHost.exe");
                // Running the saved program in this domain makes it the entry assembly, so the
                // GetEntryAssembly call below is no longer null.
                AppDomain.CurrentDomain.ExecuteAssembly(Path.Combine(dir, "TestHost.exe"));
                AppDomain.CurrentDomain.DomainUnload += (s, e) => Directory.Delete(dir, true);
            }
            // When the host already has an entry assembly, the Reports folder goes beside that one
            // instead.
            string appDir = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            string src = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "003", "Reports");
            foreach (string file in Directory.GetFiles(src, "*", SearchOption.AllDirectories))
            {
                // The +1 drops the separator after src, so each file keeps its relative path,
                // subfolders included, under Reports. File.Copy overwrites files left by earlier
                // runs.
                string to = Path.Combine(appDir, "Reports", file.Substring(src.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(file, to, true);
            }
            // Called with the test's base directory, after the copy.
            Reflection.InitReflection(AppDomain.CurrentDomain.BaseDirectory);
        }

        /// <summary>
        /// Parameter values keyed by name. AllKeys lists the names, and AddParam accepts and
        /// ignores every parameter.
        /// </summary>
        private class Binder : Dictionary<string, object>, ReportDataTemplate.BindSource
        {
            public List<string> AllKeys => Keys.ToList();
            public void AddParam(ReportDataTemplate.Parameter p) { }
        }

        [Fact]
        public void AvailableReportsListsTheConfiguredReport()
        {
            // The copied folder holds exactly one configuration; Single fails if there are none or
            // several.
            var report = Assert.Single(ReportConfiguration.AvailableReports());
            Assert.Equal("Devices", report.Name);
            Assert.Equal("Devices by address", report.Title);
            Assert.Equal("Devices", report.Transformation);
            Assert.Equal(new[] { "Loop" }, report.Tags);
        }

        [Fact]
        public void BuildWritesTheTransformedReportOfTheBoundSelect()
        {
            string output = Path.GetTempFileName();
            using (var db = new SqliteConnection("Data Source=:memory:"))
            {
                db.Open();
                using (var cmd = db.CreateCommand())
                {
                    // Four rows, but with min 2 and max 3 only addresses 2 and 3 appear in the
                    // expected text, in address order.
                    cmd.CommandText = "CREATE TABLE Device (Address INTEGER, Name TEXT);"
                        + "INSERT INTO Device VALUES (1, 'Detector'), (2, 'Sounder'), (3, 'Call point'), (4, 'Relay');";
                    cmd.ExecuteNonQuery();
                }
                var report = ReportConfiguration.AvailableReports().Single(r => r.Name == "Devices");
                // Built while the connection is open; the output file is read only after the
                // connection is disposed.
                report.Build(db, output, new Binder { { "min", 2 }, { "max", 3 } }, null);
            }
            Assert.Equal("Devices 2-3: 2 Sounder; 3 Call point;", File.ReadAllText(output));
            File.Delete(output);
        }

        [Fact]
        public void BuildFailsWhenTheTemplateNamesAMissingSource()
        {
            // A configuration whose data template is named Broken. Build throws
            // NotImplementedException here, with a null connection and an empty Binder.
            var report = new ReportConfiguration { DataTemplate = "Broken" };
            string output = Path.GetTempFileName();
            Assert.Throws<NotImplementedException>(() => report.Build(null, output, new Binder(), null));
            // GetTempFileName created the file, so it is deleted after the check.
            File.Delete(output);
        }
    }
}
