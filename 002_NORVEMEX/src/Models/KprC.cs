/*
 * A plain pair of public float fields, l and k, set by the constructor.
 */
namespace SYVIRO.Calculate.Models
{
    public class KprC
    {
        public float l;
        public float k;
        public KprC(float l, float k)
        {
            this.l = l;
            this.k = k;
        }
    }
}
