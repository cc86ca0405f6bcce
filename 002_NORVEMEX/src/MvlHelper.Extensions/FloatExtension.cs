using System;

namespace MvlHelper.Extensions
{
    public static class FloatExtension
    {
		/// <summary>
		/// Дробная часть числа с плавающей запятой
		/// </summary>
		public static float Frac(this float Delement)
		{
			// Truncate rounds toward zero, so negatives keep their sign: -2.75 gives -0.75.
			return Delement - (float)Math.Truncate(Delement);
		}
	}
}
