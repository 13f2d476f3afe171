namespace Lorletor.Utils{
using System;
using System.IO.Ports;
using System.Windows.Forms;
using System.Drawing;
using System.Resources;
using System.Data.OleDb;
using System.Data.SqlServerCe;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;



	/*
	 Interface for an object that reports on the progress of a long
	 running task.
	 */

public interface ProgressReporter : IDisposable{

// A long running task will set itself as the current task before 
// it starts so that other objects that have a reference to the reporter
// (usualy the user interface) will know what task and what phase of the
// task is in progress.

LongRunningTask Task{
	 	// Write-only: the reporter is never asked to return the task, only told which one is
	 	// running, so a task must assign itself here before calling BeginTask.
	 	set;
		}
void BeginTask();
}


	
	/*
	 Interface to user settings object.

	 An object supplying user settings must implement these properties.

	 */

public interface UserSettings{
System.Windows.Forms.FlatStyle ButtonFlatStyle {get;}
System.Drawing.Font AttribLabelFont{get;}
System.Drawing.Color BackgroundColour {get;}
/// <summary>
/// Used as a form opacity, so expect a value from 0.0 (invisible) to 1.0 (opaque).
/// </summary>
double PopupOpacity {get;}
/// <summary>
/// Upper limit on characters a user may enter in text fields.
/// </summary>
int MaxTextLength {get;}
int DropDownWidthLabelledObject{get;}
int DropDownWidthNumberedObject{get;}
	}
	
} //end of namespace
