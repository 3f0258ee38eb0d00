/*
 * Abstract root for sort specifications; the protected constructor lets only subclasses be
 * created.
 */
namespace PersistentObject.Common.Sorts
{
    public abstract class OrderBy
    {
        protected OrderBy()
        {

        }
    }
}
