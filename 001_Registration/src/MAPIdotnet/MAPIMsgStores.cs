/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
namespace MAPIdotnet
{
    class MAPIMsgStores
    {
        public MAPIMsgStores()
        {
        }
    }
}
