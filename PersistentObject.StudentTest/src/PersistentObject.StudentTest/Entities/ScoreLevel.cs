/*
 * Describes one named score band for persistence: a name, a description and integer lower and
 * upper bounds, held in private fields behind plain get/set properties.
 */
using PersistentObject.SqlServer2012;

namespace PersistentObject.StudentTest.Entities
{
    public class ScoreLevel : IdentityKeyEntity
    {
        private string _name;
        private string _description;
        /// <summary>
        /// Both bounds start at 0, and no property compares them with each other.
        /// </summary>
        private int _lowBound, _upBound;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }
        public int LowBound
        {
            get { return _lowBound; }
            set { _lowBound = value; }
        }
        public int UpBound
        {
            get { return _upBound; }
            set { _upBound = value; }
        }
    }
}
