/*
 * Yields other running instances of the current program: processes with the same name and the same
 * main-module file path, but a different ID. A process whose main module can't be read is skipped
 * rather than reported.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;


namespace Lorletor.Utils
{
    public class Applications
    {
        public static IEnumerable<Process> sGetExistingProcesses()
        {
            var curr = Process.GetCurrentProcess();
            foreach (var p in Process.GetProcessesByName(curr.ProcessName))
            {
                if (p.Id == curr.Id)
                    continue;

                bool same;
                // Reading MainModule of another process can throw Win32Exception or
                // InvalidOperationException. Either case leaves that process out.
                try
                {
                    same = p.MainModule.FileName == curr.MainModule.FileName;
                }
                catch (Win32Exception)
                {
                    continue;
                }
                catch (InvalidOperationException)
                {
                    continue;
                }

                if (same)
                    yield return p;
            }
        }
    }
}
