/*
 * Stand-in for cemapi, the phone's native message store below MAPIdotnet. It has one store, "SMS",
 * whose receive folder is the phone's SMS inbox, \Windows\Messaging\Inbox: one file a message
 * (*.sms) of "Key: value" lines: From (the sender's number), Name (optional), Date (delivery time,
 * ISO 8601; the file's time when missing) and Subject (the message text). Entry IDs are the
 * UTF-8 bytes of the object's path.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace cemapi
{
    public enum PropTags : uint
    {
        PR_DISPLAY_NAME = 0x3001001F,
        PR_ENTRYID = 0x0FFF0102,
        PR_ICON = 0x0FFD0102,
        PR_SUBJECT = 0x0037001F,
        PR_MESSAGE_DELIVERY_TIME = 0x0E060040,
        PR_SENDER_NAME = 0x0C1A001F,
        PR_SENDER_EMAIL_ADDRESS = 0x0C1F001F,
        PR_CONTENT_COUNT = 0x36020003
    }

    public interface IPropValue
    {
        string AsString { get; }
        byte[] AsBinary { get; }
        DateTime AsDateTime { get; }
        int AsInt32 { get; }
    }

    public interface IMAPIProp
    {
        IPropValue[] GetProps(PropTags[] tags);
    }

    public interface IMsgStore : IMAPIProp
    {
        IMAPIFolder OpenReceiveFolder();
    }

    public interface IMAPIFolder : IMAPIProp
    {
        IMAPITable GetContentsTable();
    }

    /// <summary>The messages of a folder; QueryRows hands them out from a cursor.</summary>
    public interface IMAPITable
    {
        void SortRows(PropTags column, bool descending);
        IMessage[] QueryRows(int count);
    }

    public interface IMessage : IMAPIProp { }

    public interface IMAPISession
    {
        IMsgStore[] GetMsgStores();
        IMAPIProp OpenEntry(byte[] entryID);
    }

    public static class MAPI
    {
        public const string Root = "/Windows/Messaging";

        public static IMAPISession Logon()
        {
            return new Session();
        }
    }

    class PropValue : IPropValue
    {
        readonly object value;
        public PropValue(object value) { this.value = value; }
        public string AsString { get { return value as string ?? Convert.ToString(value, CultureInfo.InvariantCulture); } }
        public byte[] AsBinary { get { return value as byte[] ?? new byte[0]; } }
        public DateTime AsDateTime { get { return value is DateTime ? (DateTime)value : DateTime.MinValue; } }
        public int AsInt32 { get { return value is int ? (int)value : 0; } }
    }

    abstract class Item : IMAPIProp
    {
        protected readonly string path;
        protected Item(string path) { this.path = path; }
        protected abstract object Get(PropTags tag);

        public IPropValue[] GetProps(PropTags[] tags)
        {
            return tags.Select(t =>
            {
                if (t == PropTags.PR_ENTRYID) return new PropValue(Encoding.UTF8.GetBytes(path));
                // A property the item lacks gives null here, read as an empty string, an empty
                // array, DateTime.MinValue or 0; MAPI's GetProps marks such a property as an error
                // instead.
                return (IPropValue)new PropValue(Get(t));
            }).ToArray();
        }
    }

    class Session : IMAPISession
    {
        public IMsgStore[] GetMsgStores() { return new IMsgStore[] { new Store(MAPI.Root) }; }

        public IMAPIProp OpenEntry(byte[] entryID)
        {
            string path = Encoding.UTF8.GetString(entryID);
            if (File.Exists(path)) return new Message(path);
            if (path == MAPI.Root) return new Store(path);
            // Any entry ID that is neither an existing message file nor the root opens as a folder
            // here, even for a path that does not exist; MAPI's OpenEntry fails on an unknown
            // entry ID.
            return new Folder(path);
        }
    }

    class Store : Item, IMsgStore
    {
        public Store(string path) : base(path) { }
        protected override object Get(PropTags tag) { return tag == PropTags.PR_DISPLAY_NAME ? "SMS" : null; }
        public IMAPIFolder OpenReceiveFolder() { return new Folder(Path.Combine(path, "Inbox")); }
    }

    class Folder : Item, IMAPIFolder
    {
        public Folder(string path) : base(path) { }

        string[] Files { get { return Directory.Exists(path) ? Directory.GetFiles(path, "*.sms") : new string[0]; } }

        protected override object Get(PropTags tag)
        {
            if (tag == PropTags.PR_DISPLAY_NAME) return Path.GetFileName(path);
            if (tag == PropTags.PR_CONTENT_COUNT) return Files.Length;
            return null;
        }

        public IMAPITable GetContentsTable() { return new Table(Files.Select(f => new Message(f)).ToList()); }
    }

    class Table : IMAPITable
    {
        List<Message> rows;
        int cursor;
        public Table(List<Message> rows) { this.rows = rows; }

        public void SortRows(PropTags column, bool descending)
        {
            // Rows are ordered by the column read as a date, whatever its type, so a non-date
            // column gives every row DateTime.MinValue and keeps the order unchanged; MAPI sorts
            // by the column's own values.
            IEnumerable<Message> sorted = descending
                ? rows.OrderByDescending(m => m.GetProps(new[] { column })[0].AsDateTime)
                : rows.OrderBy(m => m.GetProps(new[] { column })[0].AsDateTime);
            rows = sorted.ToList();
            cursor = 0;
        }

        public IMessage[] QueryRows(int count)
        {
            IMessage[] page = rows.Skip(cursor).Take(count).ToArray();
            cursor += page.Length;
            return page;
        }
    }

    class Message : Item, IMessage
    {
        public Message(string path) : base(path) { }

        protected override object Get(PropTags tag)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string line in File.ReadAllLines(path))
            {
                int colon = line.IndexOf(':');
                if (colon > 0) fields[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }
            string value;
            switch (tag)
            {
                case PropTags.PR_SUBJECT:
                    return fields.TryGetValue("Subject", out value) ? value : "";
                case PropTags.PR_DISPLAY_NAME:
                case PropTags.PR_SENDER_NAME:
                    return fields.TryGetValue("Name", out value) || fields.TryGetValue("From", out value) ? value : "";
                case PropTags.PR_SENDER_EMAIL_ADDRESS:
                    return fields.TryGetValue("From", out value) ? value : "";
                case PropTags.PR_MESSAGE_DELIVERY_TIME:
                    DateTime time;
                    return fields.TryGetValue("Date", out value) && DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out time)
                        ? time : File.GetLastWriteTime(path);
                default:
                    return null;
            }
        }
    }
}
