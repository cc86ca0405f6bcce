using System;
using SYVIRO.Calculate.CalculatePart.Base;

namespace SYVIRO.Calculate.CalculatePart.Criterions
{
    internal class CriterionCalc : ICriterionCalc, IApiCalc
    {

        public MethodsAPI API { get; set; }

        public CriterionCalc(MethodsAPI api)
        {
            API = api;
        }

        /// <summary>
        /// Reynolds dimensionless criterion 
        /// </summary>
        /// <param name="v">Wind speed in m/sec</param>
        /// <param name="dWire">Diameter of wire in m</param>
        /// <param name="nuj">Kinematic viscosity</param>
        /// <returns>Reynolds dimensionless criterion</returns>
        public float CriterionReinolds(float v, float dWire, float nuj)
        {
            // Unit-free only when v, dWire and nuj share SI units; v=5, dWire=0.02, nuj=1.5e-5
            // gives about 6667. A zero nuj gives infinity or NaN.
            return v * dWire / nuj;
        }

        /// <summary>
        /// Grasgof dimensionless criterion 
        /// </summary>
        /// <param name="tWire">Temperature of the wire</param>
        /// <param name="tAir">Temperature of the air</param>
        /// <param name="dWire">Diameter of wire in m</param>
        /// <param name="nuj">Kinematic viscosity</param>
        /// <returns>Grasgof dimensionless criterion</returns>
        public float CriterionGrasgof(float tWire, float tAir, float dWire, float nuj)
        {
            // Expansion coefficient 1/T, with tAir converted from Celsius to kelvin; tAir=27 gives
            // 1/300. tAir=-273 divides by zero.
            float b_t = 1.0f / (tAir + 273.0f);
            var dWire1 = dWire * dWire * dWire;
            var nuj1 = nuj * nuj;
            // Negative when tWire is below tAir.
            return Const.g * dWire1 * b_t * (tWire - tAir) / nuj1;
        }


        /// <summary>
        /// Nusselt dimensionless criterion 
        /// </summary>
        /// <param name="directionWind">Wind direction angle</param>
        /// <param name="eqRe">Eq Re</param>
        /// <param name="gr">Grasgof dimensionless criterion</param>
        public float CriterionNusselt(float directionWind, float eqRe, float gr)
        {
            var f_e = API.WeatherCriterions.ConventionFromDirectionWind(directionWind);

            var nu = 0f;

            // Ranges split at 1000 and 200000, each bound belonging to the lower range; eqRe=10000
            // gives 0.218*251.2*f_e, about 54.8*f_e.
            if (eqRe <= 1000)
            {
                nu = 0.437f * Convert.ToSingle(Math.Pow(eqRe, 0.5)) * f_e;
            }

            if (eqRe > 1000 && eqRe <= 200000)
            {
                nu = 0.218f * Convert.ToSingle(Math.Pow(eqRe, 0.6)) * f_e;
            }

            if (eqRe > 200000)
            {
                nu = 0.0201f * Convert.ToSingle(Math.Pow(eqRe, 0.8)) * f_e;
            }
            return nu;
        }

        /// <summary>
        /// Re dimensionless criterion 
        /// </summary>
        /// <param name="gr">Grasgof dimensionless criterion</param>
        /// <param name="re">Reynolds dimensionless criterion</param>
        /// <param name="ConvectWind">Convention by wind direction</param>
        /// <returns>Re dimensionless criterion</returns>
        public float CriterionEquialentReinolds(float gr, float re, bool ConvectWind)
        {
            if (ConvectWind)
            {
                // Abs keeps the root real for negative gr; re=300, gr=20000 gives 300+100=400.
                return re + Convert.ToSingle(Math.Sqrt(Math.Abs(0.5f * gr)));
            }
            else
            {
                // A negative gr with 0.5*|gr| above re*re makes the root NaN; re=300, gr=20000
                // gives about 316.2.
                return Convert.ToSingle(Math.Sqrt(re * re + 0.5f * gr));
            }
        }
    }
}
