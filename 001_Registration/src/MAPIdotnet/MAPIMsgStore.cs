/*
 * Wraps one native message store for the session that listed it. ReceiveFolder opens the store's
 * receive folder, reads its PR_ENTRYID and returns it as an EntryID, whose OpenFolder opens the
 * folder again through the same session.
 */
namespace MAPIdotnet
{
    internal class MAPIMsgStore : MAPIProp, IMAPIMsgStore
    {
        private cemapi.IMsgStore store;
        private cemapi.IMAPISession session;

        public MAPIMsgStore(cemapi.IMsgStore store, cemapi.IMAPISession session)
            : base(store, session)
        {
            this.store = store;
            this.session = session;
        }

        public IMAPIFolderID ReceiveFolder
        {
            get
            {
                // The folder is opened on every get only to read its entry ID, and the caller
                // opens it anew through OpenFolder.
                cemapi.IMAPIFolder folder = this.store.OpenReceiveFolder();
                return new EntryID(folder.GetProps(new cemapi.PropTags[] { cemapi.PropTags.PR_ENTRYID })[0].AsBinary, this.session);
            }
        }

        public override void Dispose()
        {
        }
    }
}
