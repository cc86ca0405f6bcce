/*
 * Supplies the scalar coefficients used by the heat and sag formulas. Air viscosity and
 * conductivity come from air temperature, two corrections are read from Const tables by span
 * length or wind speed, and the other factors (modulus, expansion, surface, twist, resistance)
 * depend on conductor type. Each method works only from its arguments, Const and, for the table
 * lookups, Util.Interpolation. The MethodsAPI passed to the constructor is stored but never read
 * here.
 */
using SYVIRO.Calculate.Extension;
using SYVIRO.Calculate.CalculatePart.Base;
using SYVIRO.Calculate.Contract;
using SYVIRO.Calculate.Enums;
using System;

namespace SYVIRO.Calculate.CalculatePart.Coeffs
{
    /// <summary>
    /// Класс, отвечающий за формулы расчета коэффициентов
    /// </summary>
    class CoeffsCalc : ICoeffsCalc
    {
        public CoeffsCalc(MethodsAPI api)
        {
            API = api;
        }

        #region Расчет коэффициента кинематической вязкости воздуха
        /// <summary>
        ///Расчет коэффициента кинематической вязкости воздуха
        /// </summary>
        /// <returns></returns>
        public float CoeffKinematicNugaAir(float tAir)
        {
            // The viscosity grows linearly with air temperature: at 20 °C it gives 1.328e-5 ×
            // 1.138 ≈ 1.511e-5.
            return 0.00001328f * (1.0f + 0.0069f * tAir);
        }
        #endregion

        #region Расчет коэффициента теплопроводности воздуха
        /// <summary>
        /// Расчет коэффициента теплопроводности воздуха
        /// </summary>
        /// <returns></returns>
        public float CoeffLyambdaAir(float tAir)
        {
            // The conductivity grows with the square root of the same factor: at 20 °C it gives
            // 0.0244 × 1.0668 ≈ 0.02603. Below about −144.9 °C the root argument turns negative
            // and the result is NaN.
            return 0.0244f * (float)(Math.Sqrt(1 + 0.0069f * tAir));
        }
        #endregion

        #region Расчет поправочного коэффициента, учитывающего уменьшение силы натяжения провода
        /// <summary>
        /// Расчет поправочного коэффициента, учитывающего уменьшение силы натяжения провода
        /// </summary>
        /// <returns></returns>
        public float CoeffKpr(float lengthSpan)
        {
            var length = 0;
            // The loop stops at the first table entry whose length exceeds the span, so length
            // ends as the index of the upper bracketing point. A span between entries 1 and 2
            // gives length 2 and interpolates between those two entries.
            for (length = 0; length < Const.Kpr.Length; length++)
            {
                if (lengthSpan < Const.Kpr[length].l)
                {
                    break;
                }
            }
            // A span below the first entry takes entry 0's k. An index above 3 means the span
            // reached the fourth entry, so only entries 0 to 3 take part and larger spans take
            // entry 3's k.
            if (length == 0) return Const.Kpr[0].k;
            if (length > 3) return Const.Kpr[3].k;
            return Util.Interpolation(Const.Kpr[length - 1].l, Const.Kpr[length - 1].k, Const.Kpr[length].l, Const.Kpr[length].k, lengthSpan);
        }
        #endregion

        #region Расчет Поправка на рельеф местности
        /// <summary>
        /// Расчет Поправка на рельеф местности
        /// </summary>
        /// <returns></returns>
        public float CoeffAlfaC(float speedWind)
        {
            var length = 0;
            for (length = 0; length < Const.Alfa.Length; length++)
            {
                // The search compares the speed truncated to an integer, while the interpolation
                // below uses the exact speed. A speed of 14.9 is therefore bracketed as 14 but
                // interpolated at 14.9.
                if ((int)speedWind < Const.Alfa[length].V)
                {
                    break;
                }
            }

            // Clamping works as in CoeffKpr: a speed below the first entry takes entry 0's A, and
            // from the fourth entry on the result is entry 3's A.
            if (length == 0) return Const.Alfa[0].A;
            if (length > 3) return Const.Alfa[3].A;
            return Util.Interpolation(Const.Alfa[length - 1].V, Const.Alfa[length - 1].A, Const.Alfa[length].V, Const.Alfa[length].A, speedWind);
        }
        #endregion

        #region Расчет приведенного модуля упругости провода
        /// <summary>
        /// Расчет приведенного модуля упругости провода  
        /// </summary>
        /// <param name="wire">Входной провод</param>
        /// <returns></returns>
        public float CoeffEWire(IWire wire)
        {
            var Ewire = 0.0f;
            if (wire.TypeWire == ETypeWire.Aluminium)
            {
                Ewire = Const.E.Eal;
            }
            else if (ETypeWire.Steel == wire.TypeWire)
            {
                Ewire = Const.E.Est;
            }
            else if (ETypeWire.Copper == wire.TypeWire)
            {
                Ewire = Const.E.Em;
            }
            else if (ETypeWire.AluminiumSteel == wire.TypeWire)
            {
                Ewire = Const.E.Ealst;
            }
            else
            {
                // Types outside the four listed ones mix the steel and aluminium moduli weighted
                // by the area ratio r = aluminium/steel, as (Est + r·Eal)/(1 + r). For r = 6 this
                // is (Est + 6·Eal)/7.
                Ewire = (Const.E.Est + wire.SquareAluminiumRated / wire.SquareSteelRated * Const.E.Eal) / (1 + wire.SquareAluminiumRated / wire.SquareSteelRated);
            }

            return Ewire;
        }
        #endregion

        #region Расчет коэффициента линейного расширения провода
        /// <summary>
        /// Расчет коэффициента линейного расширения провода
        /// </summary>
        /// <param name="wire">Входной провод</param>
        /// <returns></returns>
        public float CoeffIncrementLengthWire(IWire wire)
        {
            // Unlike CoeffEWire, this method has no AluminiumSteel branch, so that type and every
            // other unlisted type reach the mixed formula below.
            var alfaAl = 0.000023f;
            var alfaSt = 0.000012f;
            var alfaAlSt = 0.000017f;
            var Alfa = 0.0f;
            if (wire.TypeWire == ETypeWire.Aluminium)
            {
                Alfa = alfaAl;
            }
            else if (ETypeWire.Steel == wire.TypeWire)
            {
                Alfa = alfaSt;
            }
            else if (ETypeWire.Copper == wire.TypeWire)
            {
                Alfa = alfaAlSt;
            }
            else
            {
                // With r = aluminium/steel area, each expansion coefficient is weighted by modulus
                // times area: (αSt·Est + r·αAl·Eal)/(Est + r·Eal). For r = 0 the result is exactly
                // alfaSt.
                Alfa =
                (alfaSt * Const.E.Est + wire.SquareAluminiumRated / wire.SquareSteelRated * alfaAl * Const.E.Eal)
                /
                (Const.E.Est + wire.SquareAluminiumRated / wire.SquareSteelRated * Const.E.Eal);
            }
            return Alfa;
        }
        #endregion

        #region Расчет поверхностного эффекта
        /// <summary>
        /// Расчет поверхностного эффекта
        /// </summary>
        /// <returns></returns>
        public float Kp(IWire wire)
        {
            var Kp = 1.0f;
            // Only AluminiumSteel conductors get a factor other than 1. The wire's own Ksurface is
            // used when it is set, otherwise 1.05.
            if (wire.TypeWire == ETypeWire.AluminiumSteel)
            {
                if (wire.Ksurface != null)
                {
                    Kp = wire.Ksurface.Value;
                }
                else
                {
                    Kp = 1.05f;
                }
            }
            return Kp;
        }
        #endregion

        #region  Расчет поправочного коэффициента, учитывающего скручивание проводов, Km
        /// <summary>
        /// Расчет поправочного коэффициента, учитывающего скручивание проводов, Km
        /// </summary>
        /// <returns></returns>
        public float Km(IWire wire)
        {
            float Km = 1.0f;
            if (wire.TypeWire == ETypeWire.AluminiumSteel)
            {
                // For AluminiumSteel, NumberOfCoils must be 1 to 4 and any other count throws.
                // Other wire types return 1 without reading the count.
                switch (wire.NumberOfCoils)
                {
                    case 1:
                        Km = 1.15f;
                        break;
                    case 2:
                        Km = 1.04f;
                        break;
                    case 3:
                        Km = 1.1f;
                        break;
                    case 4:
                        Km = 1.0f;
                        break;
                    default:
                        throw new Exception($"Не поддерживаемое значение количества слоев алюминия в проводе: {wire.NumberOfCoils}");
                }
                return Km;
            }
            return Km;
        }
        #endregion

        #region Bc
        public float Bc(ETypeWire typeWire)
        {
            // AluminiumSteel and any type not listed here get 0.
            float Bc = 0;
            if (typeWire == ETypeWire.Aluminium)
            {
                Bc = 0.000534f;
            }
            else if (typeWire == ETypeWire.Copper)
            {
                Bc = 0.000271f;
            }
            else if (typeWire == ETypeWire.Steel)
            {
                Bc = 0.001076f;
            }
            return Bc;
        }
        #endregion

        #region Cud
        public float Cud(ETypeWire typeWire)
        {
            // As in Bc, AluminiumSteel and any other unlisted type get 0.
            float Cud = 0;
            if (typeWire == ETypeWire.Aluminium)
            {
                Cud = Const.Cm.Cal;
            }
            else if (typeWire == ETypeWire.Copper)
            {
                Cud = 384;
            }
            else if (typeWire == ETypeWire.Steel)
            {
                Cud = Const.Cm.Cst;
            }
            return Cud;
        }
        #endregion

        /// <summary>
        /// Required by IApiCalc; no method in this class reads it.
        /// </summary>
        public MethodsAPI API { get; set; }
    }
}
