using System;

namespace SYVIRO.Calculate.MathExtension
{
    /// <summary>
    /// Экстеншн методы для математических функций
    /// </summary>
    internal static class MathExt
    {
        /// <summary>
        /// Гиперболический синус
        /// </summary>
        internal static float Sinh(float grad)
        {
            // Takes degrees and converts to radians first, so Sinh(180) = sinh(pi) ≈ 11.55.
            return (float) Math.Sinh(grad * Math.PI / 180);
        }

        /// <summary>
        /// Гиперболический косинус
        /// </summary>
        internal static float Cosh(float grad)
        {
            // Also takes degrees; Cosh(0) = 1.
            return (float)Math.Cosh(grad * Math.PI / 180);
        }

        /// <summary>
        /// Гиперболический косинус
        /// </summary>
        internal static float ArcCos(float x)
        {
            // Computes cosh(x) with x used as is, with no degree conversion.
            return (float)(0.5d * (Math.Exp((double)x) + Math.Exp((double)-x)));
        }

        /// <summary>
        /// Гиперболический косинус
        /// </summary>
        internal static float ArcCos(double x)
        {
            return (float)(0.5d * (Math.Exp(x) + Math.Exp(-x)));
        }

        /// <summary>
        /// Computes sinh(x) from exponentials; x is not converted from degrees.
        /// </summary>
        internal static float ArcSin(float x)
        {
            return (float)(0.5 * (Math.Exp(x) - Math.Exp(-x)));
        }
    }
}
