/*
 * Declares an empty internal class in the Helpers namespace.
 */
using System.Windows.Forms;

namespace Helpers
{
    class NoticeManager
    {
    }
}
