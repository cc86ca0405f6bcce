/*
 * Plain name and value pair with a description, keyed by an integer.
 */
namespace SYVIRO.Models
{
    public class Setting
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public string Description { get; set; }

        public Setting() { }
    }
}
