/*
 * Abstract settings base that adds a nested FileAttachment settings type and the ProgressEvent
 * delegate that importers and converters report through. FileAttachment stores a file name and a
 * byte size, derives size text and file-kind checks from them, and overrides the Settings copy,
 * equality and hash hooks over those two fields. sConvertToProgressEvent adapts a TaskControl so
 * that progress reports drive its steps.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Lorletor.Utils.Properties;

namespace Lorletor.Utils
{
    public abstract class SettingsZipBase : Settings
    {
        public class FileAttachment : Settings
        {
            string mFilename;
            long mSizeBytes;

            /// <summary>
            /// Each setter stores the value and then raises the property-change notification with
            /// the property name.
            /// </summary>
            public string Filename
            {
                get { return mFilename; }
                set
                {
                    mFilename = value;
                    xPropertyChanged("Filename");
                }
            }
            public long SizeBytes
            {
                get { return mSizeBytes; }
                set
                {
                    mSizeBytes = value;
                    xPropertyChanged("SizeBytes");
                }
            }

            /// <summary>
            /// The derived members are marked XmlIgnore, so XML serialisation stores only Filename
            /// and SizeBytes.
            /// </summary>
            [XmlIgnore]
            public double SizeKBs { get { return SizeBytes / 1024.0; } }
            [XmlIgnore]
            public double SizeMBs { get { return SizeKBs / 1024.0; } }
            [XmlIgnore]
            public string TextSizeKBs { get { return string.Format(Resources.SizeKBs, SizeKBs); } }
            [XmlIgnore]
            public string TextSizeMBs { get { return string.Format(Resources.SizeMBs, SizeMBs); } }
            /// <summary>
            /// Uses the KB text below one megabyte: 524288 bytes is 0.5 MB, so the KB text with 512
            /// is chosen.
            /// </summary>
            [XmlIgnore]
            public string TextSize { get { return SizeMBs < 1.0 ? TextSizeKBs : TextSizeMBs; } }

            [XmlIgnore]
            public string Extension { get { return Path.GetExtension(Filename); } }
            /// <summary>
            /// Path.GetExtension returns the extension with its leading dot, and that value is
            /// compared with EqualsI against each entry of the Files lists.
            /// </summary>
            [XmlIgnore]
            public bool IsImage { get { var ext = Extension; return Files.IMAGE_EXTENSIONS.Any(r => r.EqualsI(ext)); } }
            [XmlIgnore]
            public bool IsAudio { get { var ext = Extension; return Files.AUDIO_EXTENSIONS.Any(r => r.EqualsI(ext)); } }

            public FileAttachment()
                : base()
            {
                Filename = string.Empty;
            }

            public void SetSettingsParent(ISettings parent)
            {
                SettingsParent = parent;
            }

            protected override ISettings xNew()
            {
                return new FileAttachment();
            }
            /// <summary>
            /// Runs the base copy first, then throws InvalidCastException if the source is not a
            /// FileAttachment.
            /// </summary>
            protected override void xCopyFrom(object obj)
            {
                base.xCopyFrom(obj);
                var rhs = obj as FileAttachment;
                if (rhs == null)
                    throw new InvalidCastException();
                Filename = rhs.Filename;
                SizeBytes = rhs.SizeBytes;
            }
            /// <summary>
            /// Equal only when the base comparison passes and both Filename and SizeBytes match;
            /// any mismatch returns through xRetNotEqual.
            /// </summary>
            protected override bool xEquals(object obj)
            {
                if (!base.xEquals(obj))
                    return xRetNotEqual();
                var rhs = obj as FileAttachment;
                if (rhs == null)
                    return xRetNotEqual();
                if (Filename == rhs.Filename && SizeBytes == rhs.SizeBytes)
                    return true;
                return xRetNotEqual();
            }
            /// <summary>
            /// Xors the base hash with hashes of both fields, the same fields xEquals compares, so
            /// equal attachments hash alike.
            /// </summary>
            protected override int xHashCode()
            {
                int ret = base.xHashCode();
                ret = ret ^ sSafeHash(Filename);
                ret = ret ^ SizeBytes.GetHashCode();
                return ret;
            }
        }
        public delegate void ProgressEvent(object sender, double percent);
        /// <summary>
        /// Starts the control's first stage once, then returns a callback that calls
        /// EnsureShouldContinue on each report and starts a step of percent times 100, at least 1.
        /// For example, 0.5 gives step 50 and 0 gives step 1.
        /// </summary>
        public static ProgressEvent sConvertToProgressEvent(TaskControl ctrl)
        {
            ctrl.StartFirstStage(100, 1);
            return (sender, percent) =>
                {
                    ctrl.EnsureShouldContinue();
                    ctrl.StartStep(Math.Max((int)(percent * 100.0), 1));
                };
        }

        protected SettingsZipBase() : base() { }
    }
}
