/*
 * Declares aggregate kinds and sort directions; DESC is 0, so it is the default.
 */
namespace PersistentObject.Common
{
    public enum AggregateTypes
    {
        Count,
        Sum,
        Average,
        Max,
        Min
    }

    public enum OrderByType
    {
        DESC,
        ASC
    }
}
