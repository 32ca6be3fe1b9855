/*
 * The entry to the phone's message stores: MessageStores opens a session of the native store
 * (cemapi) and wraps each of its stores.
 */
using System;

namespace MAPIdotnet
{
    public class MAPI
    {
        private cemapi.IMAPISession session;

        public MAPI()
        {
            this.session = cemapi.MAPI.Logon();
        }

        public IMAPIMsgStore[] MessageStores
        {
            get
            {
                cemapi.IMsgStore[] stores = this.session.GetMsgStores();
                IMAPIMsgStore[] result = new IMAPIMsgStore[stores.Length];
                for (int i = 0; i < stores.Length; i++)
                {
                    result[i] = new MAPIMsgStore(stores[i], this.session);
                }
                return result;
            }
        }
    }

    public enum TableSortOrder
    {
        TABLE_SORT_ASCEND,
        TABLE_SORT_DESCEND
    }

    /// <summary>
    /// The message properties that PopulateProperties reads at once.
    /// </summary>
    [Flags]
    public enum EMessageProperties
    {
        Subject = 1,
        DeliveryTime = 2,
        Sender = 4
    }

    public interface IEntryID
    {
    }

    /// <summary>
    /// The entry ID of a folder, which opens it.
    /// </summary>
    public interface IMAPIFolderID : IEntryID
    {
        IMAPIFolder OpenFolder();
    }

    public interface IMAPIMsgStore
    {
        IMAPIFolderID ReceiveFolder { get; }
    }

    public interface IMAPIFolder
    {
        int NumSubItems { get; }
        void SortMessagesByDeliveryTime(TableSortOrder order);
        IMAPIMessage[] GetNextMessages(int count);
    }

    public interface IMAPIMessage
    {
        void PopulateProperties(EMessageProperties properties);
        string Subject { get; }
        DateTime LocalDeliveryTime { get; }
        IMAPIContact Sender { get; }
    }

    public interface IMAPIContact
    {
        string Name { get; }
        string FullAddress { get; }
        Microsoft.WindowsMobile.PocketOutlook.Recipient AsPOOM();
        IMAPIMsgStore Store { get; }
    }
}
