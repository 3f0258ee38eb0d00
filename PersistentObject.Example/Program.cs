/*
 * Runs one pass against MySQL through a POConnection built with MySqlDialect: it saves a new
 * Course, loads it back by code, counts the rows, prints a sorted page and then deletes the
 * course.
 */
using System;
using System.Configuration;
using System.Linq;
using PersistentObject.Common.Criteria;
using PersistentObject.Common.Sorts;
using PersistentObject.MySql;

namespace PersistentObject.Example
{
    /// <summary>
    /// A short caller of the library: saves, loads, counts, pages and deletes Courses on MySQL.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            // Throws if no connection string named Students is configured.
            var connectionString = ConfigurationManager.ConnectionStrings["Students"].ConnectionString;
            var connection = new POConnection(connectionString, new MySqlDialect());

            var course = new Course { Name = "Databases", Code = "COMP 301", Description = "Relational databases" };
            connection.Save(course);
            Console.WriteLine("Saved {0}, key {1}", course.Code, course.Id);

            // First() throws if no stored course has this code.
            var loaded = connection.Load<Course>(new BinaryCriteria("Code", "COMP 301")).First();
            Console.WriteLine("Loaded by code: {0} {1} {2}", loaded.Id, loaded.Code, loaded.Name);

            Console.WriteLine("Courses: {0}", connection.Count<Course>());

            Console.WriteLine("First page of 2, ordered by name:");
            // Page indexes start at zero, so this asks for the first two courses by name.
            var page = connection.Select<Course>().OrderBy(new OrderByProperty("Name")).PageSize(2).PageIndex(0).Load();
            foreach (var item in page)
            {
                Console.WriteLine("  {0} {1} {2}", item.Id, item.Code, item.Name);
            }

            connection.Delete(course);
            // Counting after the delete shows that the row is gone.
            Console.WriteLine("Deleted {0}; courses: {1}", course.Code, connection.Count<Course>());
        }
    }
}
