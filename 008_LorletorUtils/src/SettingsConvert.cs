/*
 * Base types for bringing settings in from files. The attribute names file extensions plus source
 * and destination settings types; SettingsImport serves importers that report progress through
 * SettingsZipBase.ProgressEvent, and SettingsConvert serves converters. The two-argument overloads
 * call the abstract versions with no progress callback.
 */
using System;
using System.IO;
using Ionic.Zip;

namespace Lorletor.Utils
{
	#region SettingsConvertAttribute
	[AttributeUsage(AttributeTargets.Class, AllowMultiple=false, Inherited=true)]
	public class SettingsConvertAttribute : Attribute
	{
		public string[] Extensions { get; private set; }
		public Type SourceSettingsType { get; private set; }
		public Type DestinationSettingsType { get; private set; }

		public SettingsConvertAttribute(string[] exts, Type source, Type dest)
		{
			Extensions					= exts;
			SourceSettingsType	= source;
			DestinationSettingsType = dest;
		}
	}
	#endregion

	public abstract class SettingsImport
	{
		public abstract string Extension { get; }
		public abstract string Description { get; }
		public abstract Type DestinationType { get; }

		private SettingsZipBase.ProgressEvent mProgress;

		/// <summary>
		/// File-dialog filter: for example, Description "Backup" and Extension "bak" give "Backup
		/// File (*.bak)|*.bak".
		/// </summary>
		public string OpenFileFilterStr { get{ return string.Format("{0} File (*.{1})|*.{1}", Description, Extension); } }

		public double Progress { get; private set; }

		public abstract object[] Import(string path, object destination, SettingsZipBase.ProgressEvent progress);
		public virtual object[] Import(string path, object destination)
		{
			return Import(path, destination, null);
		}

		/// <summary>
		/// Stores the callback and reports 0 at once; call it before xUpdateProgress so reports
		/// reach the callback.
		/// </summary>
		protected void xRegisterProgress(SettingsZipBase.ProgressEvent progress)
		{
			mProgress = progress;
			xUpdateProgress(0);
		}

		/// <summary>
		/// Records percent in Progress and forwards it to the callback when one is registered.
		/// </summary>
		protected void xUpdateProgress(double percent)
		{
			Progress = percent;
			if(mProgress != null)
				mProgress(this, percent);
		}
	}

	public abstract class SettingsConvert
	{
		public abstract void Convert(string path, object destination, SettingsZipBase.ProgressEvent progress);
		public virtual void Convert(string path, object destination)
		{
			Convert(path, destination, null);
		}
	}
}
