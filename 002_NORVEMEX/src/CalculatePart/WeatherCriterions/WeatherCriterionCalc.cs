/*
 * Holds the weather-dependent heat terms of the wire heat balance: solar intensity from sun height
 * and air type, solar heating power per metre of wire, convective heat loss per metre, and a
 * wind-direction factor. Rc calls Wp back through the shared MethodsAPI rather than directly, so
 * whatever IWeatherCriterions the API holds is the one used. Rc and Rv can optionally record their
 * inputs and intermediate values as CalcIntermediate subresults; this does not change the returned
 * value.
 */
using SYVIRO.Calculate.CalculatePart.Base;
using SYVIRO.Calculate.Contract;
using System;
using SYVIRO.Calculate.Calculate;
using SYVIRO.Calculate.MathExtension;
using SYVIRO.Calculate.Logger.Attributes;
using SYVIRO.Calculate.Logger;
using SYVIRO.Calculate.Enums;
using SYVIRO.Calculate.Models;

namespace SYVIRO.Calculate.CalculatePart.WeatherCriterions
{
    internal class WeatherCriterionCalc : IWeatherCriterions, IApiCalc
    {
         public MethodsAPI API { get; set; }
        public WeatherCriterionCalc(MethodsAPI api) 
        {
            API = api;
        }

        /// <summary>
        /// Интенсивность солнечной радиации
        /// </summary>
        /// <param name="hc">угловая высота Солнца</param>
        public float Wp(float hc, ETypeAir typeAirPolution)
        {
            // Each air type uses its own cubic polynomial in hc, and Other or any value not listed
            // below gives zero intensity. For Sunny, hc 0 gives 250.874 and hc 60 gives about
            // 999.05.
            if (typeAirPolution == ETypeAir.Other)
            {
                return 0;
            }

            if (typeAirPolution == ETypeAir.Sunny)
            {
                // Only the Sunny branch is evaluated in double and then cast to float; the other
                // branches use float arithmetic throughout.
                return (float)(250.874 + 27.637 * hc - 0.3394 * hc * hc + 0.0014435 * hc * hc * hc);
            }

            if (typeAirPolution == ETypeAir.PollutedIndustry)
            { 
                return (134.282f + 26.738f * hc - 0.313f * hc * hc + 0.0012893f * hc * hc * hc);
            }

            if (typeAirPolution == ETypeAir.Polluted)
            {
                return (21.092f + 27.492f * hc - 0.318f * hc * hc + 0.001357f * hc * hc * hc);
            }

            return 0;
        }

        /// <summary>
        /// Мощность (Вт) нагрева провода солнечной радиацией Формула 9.57 Стандарт
        /// </summary>
        /// <param name="geogrLatitude">Географическая широта местности</param>
        /// <param name="orientation">Ориентация линии электропередачи по отношению к меридиану</param>
        /// <param name="typeAirPolution">Тип воздуха</param>
        public float Rc(float maxAltitude, float diametrWire, float geogrLatitude, float orientation, ETypeAir typeAirPolution, int month, CalcIntermediate inter = null)
        {
            /// Поправочный коэффициент, учитывающий заг-ть, зависит от типа, устан в монографии с.11
            float kc = 1;

            /// Поправочный коэффициент kвл, учитывающий влияние высоты расположения пролета над 
            /// уровнем моря, определяется по формуле Формула 2.28 Монография с.8
            float Kvl = 1f;

            // Below 150 the altitude factor stays 1. From 150 up it is
            // 0.116·log10(altitude)+0.752, which is about 1.004 at 150 and 1.100 at 1000, so the
            // switch at 150 is nearly continuous.
            if (maxAltitude >= 150)
            {
                Kvl = 0.116f * (float)Math.Log10(maxAltitude) + 0.752f;
            }

            //Выбор расчетного сочетания погодных условий по указанию заказчика
            //если месяц равен апрель, май, июнь, июль, август, сентябрь Формула 2.31 Монография с.8
            var Ky = 1f;
            // Months missing from Const.KMounth keep a factor of 1. WireCalc passes month 0 when
            // it has no condition.
            if (Const.KMounth.ContainsKey(month))
            {
                Ky = Const.KMounth[month];
            }
            
            // Sun height in degrees is 113.5 minus latitude, so a latitude of 55 gives 58.5.
            var Hc = 113.5f - geogrLatitude;
            // 2) Активный угол наклона солнечных лучей относительно линии Формула 2.29 Монография с.8
            var orientationPowerLine = 180f - orientation;
            // Both angles are converted from degrees before the cosines are taken. Acos returns
            // radians in 0..π, so the sine used in the result is never negative, and the angle
            // stored in the subresults is in radians.
            var angleSun = Math.Acos(Math.Cos(Hc * Math.PI / 180) * Math.Cos(orientationPowerLine * Math.PI / 180));

           // 3) Интенсивность солнечной радиации (Вт/кв.м)
            var Wp = API.WeatherCriterions.Wp(Hc, typeAirPolution);

            // Subresults are appended only when a caller passes an intermediate node. Hc and
            // orientation appear both at the top level and nested under the angle, so each entry
            // can be read on its own.
            if (inter != null)
            {
                inter.Subresults.Add(new CalcIntermediate()
                {
                    Name = "Ориентация линии электропередачи по отношению к меридиану",
                    Value = orientation,
                    Info = "Измеряемая величина",
                    Format = "N3"
                });
                inter.Subresults.Add(new CalcIntermediate()
                {
                    Name = "Угловая высота Солнца для северного полушария Земли",
                    Value = Hc,
                    Info = "Вычисляемая величина, монография с. 8",
                    Format = "N3",
                    Subresults = new System.Collections.Generic.List<CalcIntermediate>()
                    {
                        new CalcIntermediate()
                        {
                            Name="Широта местности",
                            Value=geogrLatitude,
                            Format="N1",
                            Info="Измеряемая величина"
                        }
                    }
                });
                inter.Subresults.Add(new CalcIntermediate()
                {
                    Name = "Активный угол наклона солнечных лучей",
                    Value = angleSun,
                    Info = "Вычисляемая величина, монография с. 8",
                    Format = "N3",
                    Subresults = new System.Collections.Generic.List<CalcIntermediate>()
                    {
                        new CalcIntermediate()
                        {
                            Name="Ориентация линии электропередачи по отношению к меридиану",
                            Value=orientation,
                            Info="Измеряемая величина",
                            Format="N3"
                        },
                        new CalcIntermediate()
                        {
                            Name="Угловая высота Солнца для северного полушария Земли",
                            Value=Hc,
                            Info="Вычисляемая величина, монография с. 8",
                            Format="N3"
                        }
                    }
                });
                inter.Subresults.Add(new CalcIntermediate()
                {
                    Name = "Коэффициент, учитывающий влияние высоты над уровнем моря",
                    Value = Kvl,
                    Info = "Вычисляемая величина, монография с. 8",
                    Format = "N4",
                    Subresults = new System.Collections.Generic.List<CalcIntermediate>() {
                        new CalcIntermediate()
                        {
                            Name="Высота пролета над уровнем моря",
                            Value=maxAltitude,
                            Format="N1",
                            Info="Измеряемая величина"
                        }
                    }
                });
                inter.Subresults.Add(new CalcIntermediate()
                {
                    Name = "Интенсивность суммарной радиации",
                    Value = Wp,
                    Info = "Вычисляемая величина, монография с. 11",
                    Format = "N4",
                    Subresults = new System.Collections.Generic.List<CalcIntermediate>() {
                        new CalcIntermediate()
                        {
                            Name="Угловая высота Солнца для северного полушария Земли",
                            Value=Hc,
                            Info="Вычисляемая величина, монография с. 8",
                            Format="N3"
                        }
                    }
                });
            }

            // Multiplies the consumption constant, month factor Ky, the fixed kc of 1, the
            // altitude factor, wire diameter, solar intensity and the sine of the angle, then
            // divides by 100. For air type Other, Wp is 0, so the whole term is zero.
            return (Const.EConsumption * Ky * kc * Kvl * diametrWire * Wp * (float)Math.Sin(angleSun)) / 100;
        }

        /// <summary>
        /// Потери тепла с 1 метра провода (Вт/м) формула 9.23 Стандарт
        /// </summary>
        /// <param name="alfaT">Коэффициент теплоотдачи поверхности провода (Вт/м2*С)</param>
        /// <param name="tWire">Допустимый нагрев провода</param>
        /// <param name="tAir">Температура окружающего воздуха</param>
        /// <param name="dWire">Диаметр провода</param>
        public float Rv(float alfaT, float tWire, float tAir, float dWire, CalcIntermediate inter = null)
        {
            // S is the wire's perimeter, used as the heat-exchange surface of one metre of length.
            float S = Const.Pi * dWire;

            if (inter != null)
            {
                inter.Subresults.Add(new CalcIntermediate()
                {
                    Name = "Площадь поверхности теплообмена 1 метра провода",
                    Value = S,
                    Info = "Вычисляемая величина, монография с. 14",
                    Format = "N4",
                    Subresults = new System.Collections.Generic.List<CalcIntermediate>() {
                        new CalcIntermediate() {
                            Name="Эквивалентный диаметр провода, м",
                            Value=dWire,
                            Info="Расчётная величина, монография с. 14",
                            Format="N6"
                        }
                    }
                });
                inter.Subresults.Add(new CalcIntermediate()
                {
                    Name = "Температура провода",
                    Value = tWire,
                    Info = "Текущая либо допустимая температура провода, для которой выполняется расчёт Рв",
                    Format = "N2"
                });
                inter.Subresults.Add(new CalcIntermediate()
                {
                    Name = "Температура воздуха",
                    Value = tAir,
                    Info = "Температура воздуха, для которой выполняется расчёт Рв",
                    Format = "N2"
                });
            }
            // The loss is linear in the temperature difference: alfaT 10, dWire 0.02, tWire 70 and
            // tAir 20 give S ≈ 0.0628 and a loss of about 31.4. A wire colder than the air gives a
            // negative value.
            return alfaT * S * (tWire - tAir);
        }

        /// <summary>
        /// Переводит направление ветра из градусов в поправочный коэффициент
        /// </summary>
        /// <param name="directionWind">Направления ветра в градусах (30, 60, 90)</param>
        /// <returns>Поправочный коэффициент направления ветра</returns>
        public float ConventionFromDirectionWind(float directionWind)
        {
            float result;

            // Upper bounds are inclusive, so 20 gives 0.55 and 45 gives 0.88. Every value at or
            // below 20, including negatives, gets 0.55, and anything above 70 gets 1.
            if (directionWind <= 20) result = 0.55f;
            else if (directionWind <= 30) result = 0.67f;
            else if (directionWind <= 40) result = 0.78f;
            else if (directionWind <= 50) result = 0.88f;
            else if (directionWind <= 60) result = 0.94f;
            else if (directionWind <= 70) result = 0.98f;
            else result = 1;
            return result;
        }
    }
}
