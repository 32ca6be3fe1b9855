/*
 * Wraps a native folder of the phone's message store for one session. The constructor opens the
 * folder's contents table once and keeps it, so a sort set by SortMessagesByDeliveryTime applies
 * to the rows that later GetNextMessages calls read through that same table. The item count is
 * read from the folder's own properties, not from the table.
 */
using System;

namespace MAPIdotnet
{
    internal class MAPIFolder : MAPIProp, IMAPIFolder
    {
        private cemapi.IMAPIFolder folder;
        private cemapi.IMAPISession session;
        private cemapi.IMAPITable contents;

        public MAPIFolder(cemapi.IMAPIFolder folder, cemapi.IMAPISession session)
            : base(folder, session)
        {
            this.folder = folder;
            this.session = session;
            this.contents = folder.GetContentsTable();
        }

        public int NumSubItems
        {
            // PR_CONTENT_COUNT is fetched again on every get, so the number is current but each
            // read costs a GetProps call.
            get { return this.folder.GetProps(new cemapi.PropTags[] { cemapi.PropTags.PR_CONTENT_COUNT })[0].AsInt32; }
        }

        public void SortMessagesByDeliveryTime(TableSortOrder order)
        {
            // The enum becomes the table's descending flag: TABLE_SORT_DESCEND gives true and
            // TABLE_SORT_ASCEND gives false.
            this.contents.SortRows(cemapi.PropTags.PR_MESSAGE_DELIVERY_TIME, order == TableSortOrder.TABLE_SORT_DESCEND);
        }

        public IMAPIMessage[] GetNextMessages(int count)
        {
            cemapi.IMessage[] rows = this.contents.QueryRows(count);
            // The array is as long as the rows the table returned, which can be fewer than count.
            IMAPIMessage[] messages = new IMAPIMessage[rows.Length];
            for (int i = 0; i < rows.Length; i++)
            {
                // Each message gets this folder's session.
                messages[i] = new MAPIMessage(rows[i], this.session);
            }
            return messages;
        }

        public override void Dispose()
        {
        }
    }
}
