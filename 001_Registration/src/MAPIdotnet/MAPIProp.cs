/*
 * Wraps a mail-store object's property interface and exposes its display name, entry ID and icon,
 * each read as a single property on demand. The name and entry ID are fetched once and cached in
 * fields, while the icon is reread on every access. Subclasses must supply Dispose.
 */
using System;
using cemapi;

namespace MAPIdotnet
{
    internal abstract class MAPIProp:IMAPIProp
    {
        /// <summary>
        /// Every property read goes through this wrapped interface.
        /// </summary>
        private cemapi.IMAPIProp instance;
        private string displayName;
        private IEntryID entryID;
        /// <summary>
        /// Handed to each EntryID built here so it stays tied to the same session.
        /// </summary>
        private cemapi.IMAPISession parent;

        public MAPIProp(cemapi.IMAPIProp instance, cemapi.IMAPISession parent)
        {
            this.instance = instance;
            this.parent = parent;
        }

        #region IMAPIProp Members

        public string DisplayName
        {
            get 
            {
                // A null field means not read yet, so GetProps runs only on first access. Only
                // element 0 is used because exactly one tag is requested.
                if (this.displayName == null)
                {
                    IPropValue[] values = instance.GetProps(new PropTags[] { PropTags.PR_DISPLAY_NAME }); 
                    this.displayName = values[0].AsString;
                }
                return displayName;
            }
        }


        public override string ToString()
        {
            return this.DisplayName;
        }

        public IEntryID EntryID
        {
            get
            {
                if (entryID == null)
                {
                    IPropValue[] values = instance.GetProps(new PropTags[] { PropTags.PR_ENTRYID });
                    this.entryID = new EntryID(values[0].AsBinary, this.parent);
                }
                return entryID;
            }
        }

        public System.Drawing.Icon Icon
        {
	        get 
	        {
		        // Not cached: each access issues a new GetProps call and builds a new Icon from
		        // the raw bytes.
		        IPropValue[] values = instance.GetProps(new PropTags[] { PropTags.PR_ICON });  
                return new System.Drawing.Icon(new System.IO.MemoryStream(values[0].AsBinary));
	        }
        }

        #endregion


        #region IDisposable Members

        public abstract void Dispose();

        #endregion
    }
}
