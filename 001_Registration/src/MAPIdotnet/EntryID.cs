using System;

namespace MAPIdotnet
{
    /// <summary>
    /// The raw entry ID of an object in a session; a folder's ID opens the folder.
    /// </summary>
    internal class EntryID : IMAPIFolderID
    {
        private byte[] id;
        private cemapi.IMAPISession session;

        public EntryID(byte[] id, cemapi.IMAPISession session)
        {
            this.id = id;
            this.session = session;
        }

        public IMAPIFolder OpenFolder()
        {
            return new MAPIFolder((cemapi.IMAPIFolder)this.session.OpenEntry(this.id), this.session);
        }
    }
}
