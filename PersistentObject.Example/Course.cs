using PersistentObject.Common.Attributes;

namespace PersistentObject.Example
{
    /// <summary>
    /// A course, mapped to the Course table of the test database.
    /// </summary>
    [Persist("Course")]
    public class Course
    {
        /// <summary>
        /// The key column; Program and the tests read it after Save for the new key.
        /// </summary>
        [Key]
        public int Id { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
    }
}
