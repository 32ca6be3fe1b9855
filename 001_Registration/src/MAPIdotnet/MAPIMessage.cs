/*
 * Wraps a native message and caches its subject, delivery time and sender. PopulateProperties
 * fills the chosen ones in one pass, and each getter otherwise fills only its own value on first
 * use. A value counts as unread while its field is null, or, for the delivery time, while it is
 * DateTime.MinValue, so a subject read as null, or a stored time equal to MinValue, is fetched
 * again on every get.
 */
using System;

namespace MAPIdotnet
{
    internal class MAPIMessage : MAPIProp, IMAPIMessage
    {
        private cemapi.IMessage message;
        private cemapi.IMAPISession session;
        private string subject;
        private DateTime deliveryTime;
        private IMAPIContact sender;

        public MAPIMessage(cemapi.IMessage message, cemapi.IMAPISession session)
            : base(message, session)
        {
            this.message = message;
            this.session = session;
        }

        /// <summary>
        /// Reads each chosen property with a GetProps call of its own (the sender's address and
        /// name together); the others are read when first asked for.
        /// </summary>
        public void PopulateProperties(EMessageProperties properties)
        {
            // The flags are tested one by one: Subject | Sender makes two GetProps calls and
            // leaves the delivery time unread.
            if ((properties & EMessageProperties.Subject) != 0)
                this.subject = this.message.GetProps(new cemapi.PropTags[] { cemapi.PropTags.PR_SUBJECT })[0].AsString;
            if ((properties & EMessageProperties.DeliveryTime) != 0)
                this.deliveryTime = this.message.GetProps(new cemapi.PropTags[] { cemapi.PropTags.PR_MESSAGE_DELIVERY_TIME })[0].AsDateTime;
            if ((properties & EMessageProperties.Sender) != 0)
            {
                // The order of the tags fixes the order of the results, so index 0 is the address
                // and index 1 the name.
                cemapi.IPropValue[] values = this.message.GetProps(new cemapi.PropTags[] { cemapi.PropTags.PR_SENDER_EMAIL_ADDRESS, cemapi.PropTags.PR_SENDER_NAME });
                // The contact is built with null as its third argument.
                this.sender = new MAPIContact(values[0].AsString, values[1].AsString, null);
            }
        }

        public string Subject
        {
            get
            {
                if (this.subject == null) PopulateProperties(EMessageProperties.Subject);
                return this.subject;
            }
        }

        public DateTime LocalDeliveryTime
        {
            get
            {
                // MinValue is the field's default, so here it means that the time has not been
                // read yet.
                if (this.deliveryTime == DateTime.MinValue) PopulateProperties(EMessageProperties.DeliveryTime);
                return this.deliveryTime;
            }
        }

        public IMAPIContact Sender
        {
            get
            {
                if (this.sender == null) PopulateProperties(EMessageProperties.Sender);
                return this.sender;
            }
        }

        public override void Dispose()
        {
        }
    }
}
