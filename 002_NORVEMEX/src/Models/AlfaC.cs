/*
 * A plain pair of public float fields, V and A, set by the constructor.
 */
namespace SYVIRO.Calculate.Models
{
    public class AlfaC
    {
        public float V;
        public float A;
        public AlfaC(float V, float A)
        {
            this.A = A;
            this.V = V;
        }
    }
}
