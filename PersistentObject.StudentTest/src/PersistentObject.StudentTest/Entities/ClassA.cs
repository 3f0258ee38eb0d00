/*
 * Entity graph for the foreign-key tests: ClassA refers to ClassB twice and to ClassD once, ClassB
 * refers to itself, and ClassD and ClassE refer to each other, which gives both a self-cycle and a
 * two-class cycle.
 */
using PersistentObject.Common.Attributes;

namespace PersistentObject.StudentTest.Entities
{
    public class ClassA : BasicClass
    {
        [ForeignKeyAttribute]
        public ClassB ClassBId { get; set; }
        [ForeignKeyAttribute]
        public ClassB ClassBId2 { get; set; }
        [ForeignKeyAttribute]
        public ClassD ClassDId { get; set; }
    }

    public class ClassB : BasicClass
    {
        [ForeignKeyAttribute]
        public ClassB ClassBId { get; set; }
    }

    public class ClassD : BasicClass
    {
        [ForeignKeyAttribute]
        public ClassE ClassEId { get; set; }
    }

    public class ClassE : BasicClass
    {
        [ForeignKeyAttribute]
        public ClassD ClassDId { get; set; }
    }
}
