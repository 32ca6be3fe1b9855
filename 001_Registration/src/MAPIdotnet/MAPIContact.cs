/*
 * Wraps a display name, a full address and a message store as an immutable contact. It converts to
 * a Pocket Outlook Recipient, and its equality, hash code and text form all use only the display
 * name.
 */
using System;
using Microsoft.WindowsMobile.PocketOutlook;

namespace MAPIdotnet
{
    internal class MAPIContact : IMAPIContact, IEquatable<IMAPIContact>
    {
        private string name;

        private string fullAddress;

        private IMAPIMsgStore store;

        public MAPIContact(string fullAddress, string name, IMAPIMsgStore store)
        {
            this.fullAddress = fullAddress;
            this.name = name;
            this.store = store;
        }

        public string Name
        {
            get { return this.name; }
        }

        public string FullAddress
        {
            get { return this.fullAddress; }
        }

        public Recipient AsPOOM()
        {
            // The inner Recipient is built only to take its Address from the full address string.
            // The result pairs that address with the stored display name.
            return new Recipient(this.name, new Recipient(this.fullAddress).Address);
        }

        public IMAPIMsgStore Store
        {
            get { return this.store; }
        }
        #region Equality

        public static bool operator ==(MAPIContact a, MAPIContact b)
        {
            // Casting to object compares references, so the overloaded operator does not call
            // itself. Two null operands are equal; a null left operand never equals a non-null
            // right one.
            if ((object)a == null) return (object)b == null;
            return a.Equals(b as IMAPIContact);
        }

        public static bool operator !=(MAPIContact a, MAPIContact b) { return !(a == b); }

        public override bool Equals(object obj) { return this.Equals(obj as IMAPIContact); }

        /// <summary>
        /// Two contacts with the same display name are equal even when their addresses or stores
        /// differ.
        /// </summary>
        public bool Equals(IMAPIContact c)
        {
            if (c == null) return false;
            return c.Name. Equals(this.name);
        }

        public override int GetHashCode()
        {
            // Hashes the name alone, which keeps it consistent with Equals.
            return this.name.GetHashCode();
        }

        public override string ToString()
        {
            return this.name;
        }
        #endregion Equality
    }
}
