/*
 * Provides a linear interpolation helper and a mass-weighted coefficient sum.
 */
namespace SYVIRO.Calculate.Extension
{
    internal static class Util
    {
      

        //Линейная интерполяция
        internal static float Interpolation(float x1, float y1, float x2, float y2, float x)
        {
            float dif_y = y2 - y1;
            float dif_x = x2 - x1;
            // Interpolates or extrapolates along the line through both points: (0,10) and (10,20)
            // at x=5 give 15. If x1 and x2 are within 1e-4 of each other, it returns y1 instead of
            // dividing.
            if (System.Math.Abs(dif_x) > 1e-4f) return y1 + (x - x1) * dif_y / dif_x;
            else return y1;
        }

        internal static float CWire(float massAl, float massSt, float tWire)
        {
            float cAl = Const.Cm.Cal * (1 + 0.000534f * tWire);
            float cSt = Const.Cm.Cst * (1 + 0.001076f * tWire);
            return massAl * cAl + massSt * cSt;
        }
    }
}
