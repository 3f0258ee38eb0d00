/*
 * Concrete sort type with nothing of its own beyond an empty public constructor.
 */
namespace PersistentObject.Common.Sorts
{
    public class OrderByExpression : OrderBy
    {
        public OrderByExpression()
        {
        }
    }
}
