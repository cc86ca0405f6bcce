/*
 * Declares an empty public Coeffs class with no members or behaviour.
 */
namespace SYVIRO.Calculate.Calculate
{
    public class Coeffs { }
}
