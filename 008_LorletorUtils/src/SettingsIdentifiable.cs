/*
 * Extends Settings with a string ID that takes part in copying, equality and hashing. An ID is
 * valid when it is neither null nor empty. Clone, Equals, GetHashCode and both IsSameID overloads
 * throw Exception_InvalidID without one, while post-load processing gives a missing ID a new GUID.
 * The other helpers create, derive or search IDs across this object and the sub-settings that
 * GetAllSubSettings returns.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Lorletor.Utils.Properties;

namespace Lorletor.Utils
{
    public abstract class SettingsIdentifiable : Settings, ISettingsIdentifiable
    {
        #region Constructors

        public SettingsIdentifiable() : base() { }

        #endregion

        #region Data

        private string mID = null;
        public string ID
        {
            get { return mID; }
            set 
            {
                // The change notification is raised only when the new value differs from the old
                // one, compared by string contents.
                string old = mID;
                mID = value;
                if (old != value)
                    xPropertyChanged("ID");
            }
        }
 
        public static void sCreateNewIDs(IEnumerable<ISettingsIdentifiable> ids)
        {
            // Every element gets a fresh ID; a null element throws.
            foreach (ISettingsIdentifiable id in ids)
            {
                id.CreateNewID();
            }
        }

        /// <summary>
        /// Object.Equals treats two nulls as equal and null against a value as unequal, and never
        /// throws here.
        /// </summary>
        public static bool sIsSameID(string lhs, string rhs) { return Object.Equals(lhs, rhs); }

        [XmlIgnore]
        public bool IsIDValid { get { return !string.IsNullOrEmpty( ID ); } }

        #endregion

        #region Exceptions

        /// <summary>
        /// Exception thrown when an ID based function is called on a
        /// SettingsIdentifiable that has an invalid ID.
        /// </summary>
        public class Exception_InvalidID : Exception
        {
            public Exception_InvalidID()
                : base(Resources.IDNotValid) { }
        }

        #endregion

        #region Misc

        public class Misc : SettingsIdentifiable
        {
            public Misc() { }

            /// <summary>
            /// Supplies a new instance of this concrete type to the base class.
            /// </summary>
            protected override ISettings xNew()
            {
                return new SettingsIdentifiable.Misc();
            }
        }

        #endregion

        #region Overrides

        // - Object

        #region Clone

        public override object Clone()
        {
            // The check runs before delegating, so an object without an ID cannot be cloned,
            // compared or used as a hash key.
            EnsureIDIsValid();
            return base.Clone();
        }

        #endregion

        #region Equals

        public override bool Equals(object obj)
        {
            EnsureIDIsValid();
            return base.Equals(obj);
        }

        #endregion

        #region GetHashCode

        public override int GetHashCode()
        {
            EnsureIDIsValid();
            return base.GetHashCode();
        }

        #endregion

        // - Settings

        #region xCopyFrom

        /// <summary>
        /// Assigns all data members in this object as the same as the
        /// other's data members. The other object must implement
        /// ISettingsIdentifiable.
        /// </summary>
        /// <param name="obj"></param>
        protected override void xCopyFrom(object obj)
        {
            // Base fields are copied before the cast, so an argument that is not
            // ISettingsIdentifiable throws with those fields already copied.
            base.xCopyFrom(obj);

            var casted = obj as ISettingsIdentifiable;
            if (casted == null)
                throw new InvalidCastException();

            this.ID = casted.ID;
        }

        #endregion

        #region xEquals

        protected override bool xEquals(object obj)
        {
            if (!base.xEquals(obj))
                return false;

            var casted = obj as ISettingsIdentifiable;
            if (casted == null)
                return xRetNotEqual();

            // Object.Equals tolerates null IDs here, unlike IsSameID.
            if (!Object.Equals(this.ID, casted.ID))
                return xRetNotEqual();

            return true;
        }

        #endregion

        #region xHashCode

        protected override int xHashCode()
        {
            int hashcode = base.xHashCode();

            hashcode ^= Settings.sSafeHash(mID);

            return hashcode;
        }

        #endregion

        #region xPostLoadProcessing

        protected override void xPostLoadProcessing()
        {
            base.xPostLoadProcessing();

            // Runs after the base processing; an ID read as null or empty is replaced by a GUID,
            // which raises the ID change notification.
            if (!IsIDValid)
                CreateNewID();
        }

        #endregion

        #endregion

        #region Functions

        #region CreateAllMissingIDs

        /// <summary>
        /// Calls CreateNewID() on this object if it does not have
        /// a valid ID. Then calls CreateNewID() on sub settings
        /// that do not have a valid ID.
        /// </summary>
        public virtual void CreateAllMissingIDs()
        {
            // Existing IDs, including ones built by CreateNewChildID, are kept; only invalid ones
            // are filled in.
            if (!IsIDValid)
                CreateNewID();

            foreach (var ss in GetAllSubSettings())
            {
                var idss = ss as ISettingsIdentifiable;
                if (idss == null)
                    continue;

                if (!idss.IsIDValid)
                    idss.CreateNewID();
            }
        }

        #endregion

        #region CreateAllNewIDs

        /// <summary>
        /// Calls CreateNewID() on this object, then calls
        /// CreateNewID() on sub settings.
        /// </summary>
        public virtual void CreateAllNewIDs()
        {
            // Every ID is replaced, so IDs earlier derived with CreateNewChildID lose their link
            // to the parent's ID.
            CreateNewID();

            foreach (var ss in GetAllSubSettings())
            {
                var idss = ss as ISettingsIdentifiable;
                if (idss == null)
                    continue;

                idss.CreateNewID();
            }
        }

        #endregion

        #region CreateNewChildID

        /// <summary>
        /// ensures given parent has valid ID
        /// sets own ID to be parent + "_" + sub
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="sub"></param>
        public virtual void CreateNewChildID(ISettingsIdentifiable parent, string sub)
        {
            // Throws if the parent has no valid ID. For example, parent ID "abc" with sub "2"
            // gives "abc_2".
            parent.EnsureIDIsValid();
            ID = parent.ID + "_" + sub;
        }

        #endregion

        #region CreateNewID

        /// <summary>
        /// Sets the ID to a new 128-bit universal 
        /// identifier.
        /// </summary>
        public virtual void CreateNewID()
        {
            // Guid.ToString gives the 36-character hyphenated form, with groups of 8, 4, 4, 4 and
            // 12 hex digits.
            this.ID = Guid.NewGuid().ToString();
        }

        #endregion

        #region EnsureIDIsValid

        /// <summary>
        /// Throws an exception if the ID is not valid.
        /// </summary>
        public void EnsureIDIsValid()
        {
            if (!IsIDValid)
                throw new Exception_InvalidID();
        }

        #endregion

        #region FindIdentifable

        public ISettingsIdentifiable FindIdentifable(string id)
        {
            // This object is checked first and throws if its own ID is invalid; a null id matches
            // nothing, so the result is null.
            if (IsSameID(id))
                return this;

            foreach (var ss in GetAllSubSettings())
            {
                var idss = ss as ISettingsIdentifiable;
                if (idss == null)
                    continue;

                // Returns the first match in GetAllSubSettings order.
                if (idss.IsSameID(id))
                    return idss;
            }

            return null;
        }

        #endregion

        #region IsSameID

        public bool IsSameID(ISettingsIdentifiable rhs)
        {
            if (rhs == null)
                return false;

            EnsureIDIsValid();
            rhs.EnsureIDIsValid();

            // The comparison is ordinal and case-sensitive; both sides must have valid IDs or this
            // throws.
            return ID.Equals(rhs.ID);
        }

        #endregion

        #region IsSameID

        public bool IsSameID(string id)
        {
            if (id == null)
                return false;

            EnsureIDIsValid();

            // An empty id never matches, since a valid own ID is never empty.
            return ID.Equals(id);
        }

        #endregion

        #region ToString

        public override string ToString()
        {
            // Returns an empty string rather than null when no ID is set.
            if (ID != null)
                return ID;
            else
                return string.Empty;
        }

        #endregion

        #endregion
    }
}
