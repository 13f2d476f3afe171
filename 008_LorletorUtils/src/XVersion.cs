using System.Xml.Serialization;
using System;
using System.Runtime.Serialization;

namespace Lorletor.Utils
{
    /// <summary>
    /// So it can be cloned etc. for any copying. Also, serializable.
    /// </summary>
    [Serializable]
    [Obsolete( "Never really worked", true )]
    public class XVersion : ICloneable, IComparable, IComparable<XVersion>, IEquatable<XVersion>, ISerializable
    {
        /// <summary>
        /// Wrapper around System.Version that can be copied and serialized; the attribute makes any
        /// use of it a compile error.
        /// </summary>
        private readonly Version mVersion;

        public XVersion()
        {
            mVersion = new Version();
        }

        public XVersion( Version version )
        {
            // A null version is rejected here, so every instance wraps a non-null Version.
            if( version == null )
                throw new InvalidOperationException();

            mVersion = version;
        }

        public XVersion( string version )
        {
            mVersion = new Version( version );
        }

        public XVersion( int major, int minor )
        {
            mVersion = new Version( major, minor );
        }

        public XVersion( int major, int minor, int build )
        {
            mVersion = new Version( major, minor, build );
        }

        public XVersion( int major, int minor, int build, int revision )
        {
            mVersion = new Version( major, minor, build, revision );
        }

        public XVersion( SerializationInfo info, StreamingContext context )
        {
            // The string comes from GetObjectData below, so deserializing goes through Version's
            // string parse.
            mVersion = new Version( info.GetString( "xversion" ) );
        }

        #region Properties

        /// <summary>
        /// Build portion of the version object.
        /// </summary>
        [XmlIgnore]
        public int Build { get { return mVersion.Build; } }

        /// <summary>
        /// Returns the major portion of the version number.
        /// </summary>
        [XmlIgnore]
        public int Major { get { return mVersion.Major; } }

        /// <summary>
        /// Returns the high 16 bits of the revision number.
        /// </summary>
        [XmlIgnore]
        public short MajorRevision { get { return mVersion.MajorRevision; } }

        /// <summary>
        /// Returns the minor portion of the version number.
        /// </summary>
        [XmlIgnore]
        public int Minor { get { return mVersion.Minor; } }

        /// <summary>
        /// Returns the low 16 bits of the revision number.
        /// </summary>
        [XmlIgnore]
        public short MinorRevision { get { return mVersion.MinorRevision; } }

        /// <summary>
        /// Revision portion of the version number.
        /// </summary>
        [XmlIgnore]
        public int Revision { get { return mVersion.Revision; } }

        #endregion
        
        #region Legacy

        #region Operators

        public static bool operator !=(XVersion v1, XVersion v2)
        {
            // xsDeX turns a null XVersion into a null Version, so these operators follow Version's
            // null rules.
            Version ver1, ver2;
            xsDeX( v1, v2, out ver1, out ver2 );

            return ver1 != ver2;
        }

        public static bool operator <(XVersion v1, XVersion v2)
        {
            Version ver1, ver2;
            xsDeX( v1, v2, out ver1, out ver2 );

            return ver1 < ver2;
        }

        public static bool operator <=(XVersion v1, XVersion v2)
        {
            Version ver1, ver2;
            xsDeX( v1, v2, out ver1, out ver2 );

            return ver1 <= ver2;
        }

        public static bool operator ==(XVersion v1, XVersion v2)
        {
            Version ver1, ver2;
            xsDeX( v1, v2, out ver1, out ver2 );

            return ver1 == ver2;
        }
        
        public static bool operator >(XVersion v1, XVersion v2)
        {
            Version ver1, ver2;
            xsDeX( v1, v2, out ver1, out ver2 );

            return ver1 > ver2;
        }

        public static bool operator >=(XVersion v1, XVersion v2)
        {
            Version ver1, ver2;
            xsDeX( v1, v2, out ver1, out ver2 );

            return ver1 >= ver2;
        }

        #endregion

        #region Functions

        /// <summary>
        /// Creates a copy of the current System.Version object.
        /// </summary>
        /// <returns>
        /// An object whose values are a copy of the current System.Version object.
        /// </returns>
        public object Clone()
        {
            return new XVersion( mVersion.Clone() as Version );
        }

        /// <summary>
        /// Compares the current System.Version object to a specified object and returns an indication of their relative values.
        /// </summary>
        /// <param name="version">An object to compare to the current System.Version object, or null.</param>
        /// <returns>A signed number indicating the relative values of this instance and the version parameter.</returns>
        public int CompareTo( object version )
        {
            // This passes the argument straight to Version.CompareTo, so passing an XVersion
            // throws ArgumentException.
            return mVersion.CompareTo( version );
        }

        /// <summary>
        /// Compares the current System.Version object to a specified System.Version object and returns an indication of their relative values.
        /// </summary>
        /// <param name="value">A System.Version object to compare, or null.</param>
        /// <returns>A signed number indicating the relative values of this instance and the value parameter.</returns>
        public int CompareTo( XVersion value )
        {
            // A null value throws NullReferenceException rather than sorting first.
            return mVersion.CompareTo( value.mVersion );
        }

        /// <summary>
        /// Compares the current System.Version object to a specified System.Version object and returns an indication of their relative values.
        /// </summary>
        /// <param name="value">A System.Version object to compare, or null.</param>
        /// <returns>A signed number indicating the relative values of this instance and the value parameter.</returns>
        public int CompareTo( Version value )
        {
            return mVersion.CompareTo( value );
        }

        /// <summary>
        /// Returns a value indicating whether the current System.Version object is equal to a specified object.
        /// </summary>
        /// <param name="obj">An object to compare with the current System.Version object, or null.</param>
        /// <returns>
        /// true if obj is a System.Version object and its components are equal to the corresponding components of the current System.Version object; otherwise, false.
        /// </returns>
        public override bool Equals( object obj )
        {
            XVersion v = obj as XVersion;
            if( v != null )
            {
                return mVersion.Equals( v.mVersion );
            }
            else
            {
                // Also compares equal to a plain System.Version with the same parts, which is not
                // symmetric, since Version.Equals returns false for an XVersion.
                return mVersion.Equals( obj );
            }
        }

        /// <summary>
        /// Returns a value indicating whether the current System.Version object is equal to a specified System.Version object.
        /// </summary>
        /// <param name="obj">A Version object.</param>
        /// <returns>
        /// true if obj is equal to the current version object; otherwise, false.
        /// </returns>
        public bool Equals( XVersion obj )
        {
            // A null argument throws instead of returning false.
            return mVersion.Equals( obj.mVersion );
        }

        /// <summary>
        /// Returns a value indicating whether the current System.Version object is equal to a specified System.Version object.
        /// </summary>
        /// <param name="obj">A System.Version object.</param>
        /// <returns>
        /// true if obj is equal to the current System.Version object; otherwise, false.
        /// </returns>
        public bool Equals( Version obj )
        {
            return mVersion.Equals( obj );
        }

        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        /// <returns>
        /// A 32-bit signed integer hash code.
        /// </returns>
        public override int GetHashCode()
        {
            return mVersion.GetHashCode();
        }

        /// <summary>
        /// Converts the value of the current System.Version object to its equivalent string representation.
        /// </summary>
        /// <returns>
        /// A string representation of the values of the major, minor, build, and revision components of the current System.Version object, as depicted in the following format. Each component is separated by a period character ('.'). Square brackets ('[' and ']') indicate a component that will not appear in the return value if the component is not defined:
        /// major.minor[.build[.revision]]
        /// For example, if you create a System.Version object using the constructor Version(1,1,13,0), the string returned by this method is "1.1.13.0".
        /// </returns>
        public override string ToString()
        {
            return mVersion.ToString();
        }

        /// <summary>
        /// Converts the value of the current System.Version object to its equivalent string representation. A specified count indicates the number of components to return.
        /// </summary>
        /// <param name="fieldCount">The number of components to return. This value ranges from 0 to 4.</param>
        /// <returns>
        /// The string representation of the values of the major, minor, build, and revision components of the current System.Version object, each separated by a period character ('.'). The fieldCount parameter determines how many components are returned.
        /// fieldCount Return Value 0 An empty string (""). 1 major 2 major.minor 3 major.minor.build 4 major.minor.build.revision
        /// For example, if you create System.Version object using the constructor Version(1,3,5), ToString(2) returns "1.3" and ToString(4) throws an exception.
        /// </returns>
        /// <exception cref="System.ArgumentException">fieldCount is less than 0 or more than 4. </exception>
        /// <exception cref="System.ArgumentException">fieldCount is more than the number of components defined in the current System.Version object.</exception>
        public string ToString( int fieldCount )
        {
            // fieldCount has to be between 0 and the number of defined parts, or Version throws
            // ArgumentException.
            return mVersion.ToString( fieldCount );
        }
        #endregion
        #endregion

        #region ISerializable

        public void GetObjectData( SerializationInfo info, StreamingContext context )
        {
            info.AddValue( "xversion", this.ToString() );
        }

        #endregion

        #region Function

        /// <summary>
        /// The catches turn a null XVersion (NullReferenceException) into a null Version.
        /// </summary>
        private static void xsDeX( XVersion orig1, XVersion orig2, out Version v1, out Version v2 )
        {
            try
            {
                v1 = orig1.mVersion;
            }
            catch
            {
                v1 = null;
            }
            try
            {
                v2 = orig2.mVersion;
            }
            catch
            {
                v2 = null;
            }
        }

        #endregion
    }
}
