/*
 * Wraps one integer ID, set by the constructor and publicly writable afterwards.
 */
namespace Garlavia.Sollerix.Zenrator.Client.Model
{
    class ParameterCache
    {
        public int ID;

        public ParameterCache(int id)
        {
            this.ID = id;
        }
    }
}
