/*
 * Abstract entity base that gives each test table an integer Id key and one property per column
 * type, with IMAGE mapped through ImageConvertor.
 */
using PersistentObject.Common.Attributes;
using PersistentObject.Common.DataConvertors;

namespace PersistentObject.StudentTest.Entities
{
    public abstract class BasicClass
    {
        [KeyAttribute]
        public int Id { get; set; }
        public bool BOOL { get; set; }
        public int INT { get; set; }
        public string STRING { get; set; }
        [Convertor(typeof(ImageConvertor))]
        public System.Drawing.Image IMAGE { get; set; }
        public System.DateTime DATETIME { get; set; }
        public decimal DECIMAL { get; set; }
    }
}
