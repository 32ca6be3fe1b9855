/*
 * Stand-in for the phone SDK assembly Microsoft.WindowsMobile.PocketOutlook: an SMS and its
 * recipient. A sent SMS is written to the phone's outbox folder, \Windows\Messaging\Outbox, one
 * file a message ("To: number", then "Body: text"), where a run can read it.
 */
using System;
using System.IO;
using System.Threading;

namespace Microsoft.WindowsMobile.PocketOutlook
{
    public class Recipient
    {
        public Recipient(string address) : this("", address) { }

        public Recipient(string name, string address)
        {
            Address = address;
        }

        public string Address { get; private set; }
    }

    public class SmsMessage
    {
        public const string Outbox = "/Windows/Messaging/Outbox";
        static int sent;

        public SmsMessage(string number, string body)
        {
            To = new Recipient(number);
            Body = body;
        }

        public Recipient To { get; private set; }
        public string Body { get; private set; }

        public void Send()
        {
            Directory.CreateDirectory(Outbox);
            string name = DateTime.Now.ToString("yyyyMMddHHmmssfff") + "-" + Interlocked.Increment(ref sent) + ".sms";
            File.WriteAllText(Path.Combine(Outbox, name), "To: " + To.Address + "\nBody: " + Body + "\n");
        }
    }
}
