/*
 * Holds a student's identity, contact details and picture as a persistable entity with plain
 * get/set properties. Two properties carry mapping attributes. Gender refers to another entity and
 * is marked as a foreign key. Picture names ImageConvertor to translate the image when it is
 * stored and read. The tests save, count, delete and load Student rows and build load SQL for this
 * type.
 */
using System;
using System.Drawing;
using PersistentObject.Common.Attributes;
using PersistentObject.Common.DataConvertors;
using PersistentObject.SqlServer2012;

namespace PersistentObject.StudentTest.Entities
{
    public class Student : IdentityKeyEntity
    {
        private string _firstName;
        private string _lastName;
        private string _studentID;
        /// <summary>
        /// When left unset, as in the tests that save a Student with only names, this holds
        /// default(DateTime), which equals DateTime.MinValue.
        /// </summary>
        private DateTime _birthday;
        private Gender _gender;
        private string _email;
        private string _dayPhone;
        private string _nightPhone;
        private string _address;
        private System.Drawing.Image _picture;

        public string FirstName
        {
            get { return _firstName; }
            set { _firstName = value; }
        }
        public string LastName
        {
            get { return _lastName; }
            set { _lastName = value; }
        }
        public string StudentId
        {
            get { return _studentID; }
            set { _studentID = value; }
        }
        public System.DateTime Birthday
        {
            get { return _birthday; }
            set { _birthday = value; }
        }
        /// <summary>
        /// Marks Gender as a reference to another entity's table rather than a plain value column.
        /// </summary>
        [ForeignKeyAttribute]
        public Gender Gender
        {
            get { return _gender; }
            set { _gender = value; }
        }
        public string Email
        {
            get { return _email; }
            set { _email = value; }
        }
        public string DayPhone
        {
            get { return _dayPhone; }
            set { _dayPhone = value; }
        }
        public string NightPhone
        {
            get { return _nightPhone; }
            set { _nightPhone = value; }
        }
        public string Address
        {
            get { return _address; }
            set { _address = value; }
        }

        [Convertor(typeof(ImageConvertor))]
        public Image Picture
        {
            get { return _picture; }
            set { _picture = value; }
        }
    }
}
