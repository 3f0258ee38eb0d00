/*
 * Describes a named trimester with an abbreviation and a date range as a persistable entity whose
 * properties only read and write private fields.
 */
using System;
using PersistentObject.SqlServer2012;

namespace PersistentObject.StudentTest.Entities
{
    public class Trimester : IdentityKeyEntity
    {
        private string _name;
        private string _abbreviation;
        private DateTime _startTime;
        private DateTime _endTime;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public string Abbreviation
        {
            get { return _abbreviation; }
            set { _abbreviation = value; }
        }
        /// <summary>
        /// Exposed as StartDate and EndDate although the backing fields are named _startTime and
        /// _endTime, so refer to these values by the property names.
        /// </summary>
        public System.DateTime StartDate
        {
            get { return _startTime; }
            set { _startTime = value; }
        }
        public System.DateTime EndDate
        {
            get { return _endTime; }
            set { _endTime = value; }
        }
    }
}
