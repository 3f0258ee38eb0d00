/*
 * Names comparison operators, with fixed integer values from 0 to 9.
 */
namespace PersistentObject.Common.Criteria
{
    public enum BinaryComparison
    {
        Equal = 0,
        NotEqual = 1,
        GreaterThan = 2,
        LessThan = 3,
        GreaterThanOrEqual = 4,
        LessThanOrEqual = 5,
        BeginWith = 6,
        EndWith = 7,
        Like = 8,
        NotLike = 9
    }

}
