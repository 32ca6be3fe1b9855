/*
 * Declares ContentIconType, which distinguishes an icon from a preview.
 */
using System.Windows.Forms;
using Controls;
using Helpers;

namespace Catalog.Model
{
    public enum ContentIconType
    {
        icon,
        preview
    }
}
