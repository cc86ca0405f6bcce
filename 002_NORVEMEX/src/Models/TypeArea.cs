/*
 * Pairs a name with an integer index; both are set by the constructor and remain settable.
 */
namespace SYVIRO.Calculate.Models
{
    public class TypeArea
    {
        public string name { get; set; }
        public int index { get; set; }
        public TypeArea(string name, int index)
        {
            this.name = name;
            this.index = index;
        }
    }
}
