using System;
using System.Drawing;
using cemapi;

namespace MAPIdotnet
{
    /// <summary>
    /// i've called this interface a bit misleadingly, because similar class in most
    /// of MAPI implementations is a base implementation.
    /// </summary>
    interface IMAPIProp : IDisposable
    {
        /// <summary>
        /// Gets the display name of the object
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// Gets EntryID of the object
        /// </summary>
        IEntryID EntryID { get; }

        /// <summary>
        /// Gets the icon of the object.
        /// </summary>
        Icon Icon { get; }
       
    }
}
