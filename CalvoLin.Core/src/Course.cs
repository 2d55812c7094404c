/*
 * Holds a course identifier as a plain, settable string property.
 */
using Newtonsoft.Json;
namespace CalvoLin.Core
{
    public class Course
    {
        public string id { get; set; }
    }
}
