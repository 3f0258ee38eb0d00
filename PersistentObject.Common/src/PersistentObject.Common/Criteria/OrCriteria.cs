/*
 * Holds alternative criteria joined by OR. The fixed-arity constructors drop null arguments, while
 * the collection constructor copies every element as given, nulls included; IsEmpty treats null
 * entries as empty.
 */
using System.Collections.Generic;

namespace PersistentObject.Common.Criteria
{
    public class OrCriteria : BaseCriteria
    {
        public List<BaseCriteria> CriteriaList { get; private set; }

        public OrCriteria()
        {
            CriteriaList = new List<BaseCriteria>();
        }
        public OrCriteria(BaseCriteria first)
        {
            CriteriaList = new List<BaseCriteria>();
            if (first != null)
            {
                CriteriaList.Add(first);
            }
        }

        public OrCriteria(BaseCriteria first, BaseCriteria second)
        {
            CriteriaList = new List<BaseCriteria>();
            if (first != null)
            {
                CriteriaList.Add(first);
            }
            if (second != null)
            {
                CriteriaList.Add(second);
            }
        }

        /// <summary>
        /// Chains to the smaller constructors, so arguments are appended in order and a null in any
        /// position is skipped, e.g. (a, null, c) gives [a, c].
        /// </summary>
        public OrCriteria(BaseCriteria first, BaseCriteria second, BaseCriteria third)
            : this(first, second)
        {
            if (third != null)
            {
                CriteriaList.Add(third);
            }
        }

        public OrCriteria(BaseCriteria first, BaseCriteria second, BaseCriteria third, BaseCriteria fourth)
            : this(first, second, third)
        {
            if (fourth != null)
            {
                CriteriaList.Add(fourth);
            }
        }

        public OrCriteria(BaseCriteria first, BaseCriteria second, BaseCriteria third, BaseCriteria fourth, BaseCriteria fifth)
            : this(first, second, third, fourth)
        {
            if (fifth != null)
            {
                CriteriaList.Add(fifth);
            }
        }

        public OrCriteria(IEnumerable<BaseCriteria> collection)
        {
            CriteriaList = new List<BaseCriteria>();
            // AddRange throws ArgumentNullException when collection is null, and it keeps null
            // elements.
            CriteriaList.AddRange(collection);
        }

        /// <summary>
        /// True for an empty list too, because TrueForAll over no items returns true; a list
        /// holding only null or empty criteria also counts as empty.
        /// </summary>
        public override bool IsEmpty { get { return CriteriaList.TrueForAll(item => item == null || item.IsEmpty); } }
    }
}
