/*
 * Computes the total heat-transfer coefficient of a wire as the sum of a radiation part and a
 * convection part. AlfaT gets air properties and the Grashof, Reynolds and Nusselt criteria
 * through API, then passes the resulting Nusselt number to AlfaK. When the caller supplies an
 * intermediate node, AlfaT also builds a nested report tree under it: radiation, then convection
 * with the Nusselt breakdown inside it. AlfaL and AlfaK are pure formulas of their arguments and
 * can be called on their own.
 */
using SYVIRO.Calculate.CalculatePart.Base;
using SYVIRO.Calculate.Logger;
using SYVIRO.Calculate.Logger.Attributes;
using SYVIRO.Calculate.Models;
using System;
using System.Collections.Generic;

namespace SYVIRO.Calculate.CalculatePart.Alfa
{
    /// <summary>
    /// Класс, отвечающий за расчет альфы температур
    /// </summary>
    class AlfaCalc : IAlfaCalc
    {
        /// <summary>
        /// Every formula AlfaT needs beyond this class is reached through this object, so it must
        /// be set before AlfaT runs. AlfaT also calls AlfaL and AlfaK through API.Alfas rather than
        /// on this instance.
        /// </summary>
        public MethodsAPI API { get; set; }

        public AlfaCalc(MethodsAPI api)
        {
            API = api;
        }

        #region Общий коэффициент теплоотдачи
        /// <summary>
        /// Общий коэффициент теплоотдачи
        /// </summary>
        /// <param name="tWire">Температура провода</param>
        /// <param name="tAir">Температура воздуха</param>
        /// <param name="vWind">Скорость ветра</param>
        /// <param name="directionWind">Угол между направлениями ветра и проводом (поперечная составляющая), град</param>
        /// <param name="dWireR">Внешний диаметр, см</param>
        /// <param name="dWireEqR">Эквивалентный диаметр провода, см</param>
        /// <param name="inter">Промежуточные результаты</param>
        /// <returns></returns>
        public float AlfaT(float tWire, float tAir, float vWind, float directionWind, float dWireR, float dWireEqR, CalcIntermediate inter = null)
        {
            // The three report nodes stay null unless the caller passed inter, so all report
            // building below runs only in that case and adds no work otherwise.
            CalcIntermediate inter1 = null;
            CalcIntermediate inter2 = null;
            CalcIntermediate inter3 = null;

            if (inter != null)
            {
                inter1 = new CalcIntermediate()
                {
                    Name = "Коэффициент теплоотдачи, учитывающий действие теплового излучения",
                    Info = "Расчётная величина, монография с. 19"
                };
                inter2 = new CalcIntermediate()
                {
                    Name = "Коэффициент теплоотдачи, учитывающий действие конвекции",
                    Info = "Расчётная величина, монография с. 15"
                };
                inter3 = new CalcIntermediate()
                {
                    Name = "Критерий Нуссельта",
                    Info = "Расчётная величина, монография с. 17 ф. 1.11"
                };
            }

            // The equivalent diameter arrives in centimetres and every criterion below works in
            // metres, so 2.4 cm becomes 0.024 m. The outer diameter dWireR is never used in the
            // physics; it only appears in the report.
            var dWire = dWireEqR / 100.0f;
            //Альфа теплового излучения
            var alfaL = API.Alfas.AlfaL(tWire, tAir, inter1);
            //Теплопроводность воздуха
            var lyamdaAir = API.Coeffs.CoeffLyambdaAir(tAir);
            //Кинематический коэффициент вязкости воздуха
            var nuj = API.Coeffs.CoeffKinematicNugaAir(tAir);
            //Критерий Грасгофа
            var gr = API.Criterions.CriterionGrasgof(tWire, tAir, dWire, nuj);
            // Критерий Рейнольдса (движение при поперечном ветре)
            var re90 = API.Criterions.CriterionReinolds(0.6f, dWire, nuj);
            //Эквивалентный критерий Рейнольдса
            var eqRe90 = API.Criterions.CriterionEquialentReinolds(gr, re90, true);
            //Критерий Нуссельта (ветер при поперечном обдуве)
            var nu90 = API.Criterions.CriterionNusselt(90, eqRe90, gr);
            // Критерий Рейнольдса (движение при продольном ветре)
            var rePr = API.Criterions.CriterionReinolds(vWind, dWire, nuj);
            //Эквивалетный критерий Рейнольдса
            var eqRePr = API.Criterions.CriterionEquialentReinolds(gr, rePr, false);
            //Критерий Нуссельта при вычисленному углу направления ветра
            var nuDir = API.Criterions.CriterionNusselt(directionWind, eqRePr, gr);
            //Окончательный критерий Нуссельта
            if (nu90 < nuDir)
            {
                // nu90 ends up as the larger of the two Nusselt values. The real wind direction
                // can therefore raise convective transfer above the fixed cross-wind case but
                // never lower it; for example, 12.1 against 9.8 keeps 12.1.
                nu90 = nuDir;
            }

            // The convection coefficient uses the winning Nusselt number, the air conductivity and
            // the diameter in metres, the same diameter used for the criteria.
            var alfaK = API.Alfas.AlfaK(nu90, lyamdaAir, dWire);

            if (inter != null)
            {
                // Report nodes are filled only after every value exists. The radiation node
                // receives its own children from AlfaL, because inter1 was passed into that call.
                inter1.Value = alfaL;
                inter.Subresults.Add(inter1);
                inter2.Value = alfaK;
                inter2.Subresults.Add(new CalcIntermediate()
                {
                    Name = "Коэффициент теплопроводности воздуха",
                    Value = lyamdaAir,
                    Info = "Расчётная величина, монография с. 16"
                });

                // The Nusselt node records the cross-wind values eqRe90 and re90 even when the
                // directional Nusselt number won the comparison above.
                inter3.Value = nu90;
                inter3.Subresults.Add(new CalcIntermediate()
                {
                    Name = "Эквивалентный критерий Рейнольдса",
                    Value = eqRe90,
                    Info = "Расчётная величина, монография с. 15-17",
                    Format = "N3"
                });
                inter3.Subresults.Add(new CalcIntermediate()
                {
                    Name = "Критерий Грасгофа",
                    Value = gr,
                    Info = "Расчётная величина, монография с. 15",
                    Format = "N3",
                    Subresults = new List<CalcIntermediate>()
                    {
                        new CalcIntermediate()
                        {
                            // Wire and air temperatures are listed under Grashof because
                            // CriterionGrasgof takes both as inputs.
                            Name = "Температура провода",
                            Value = tWire,
                            Info = "Расчётная величина, вычислена ранее",
                            Format = "N2"
                        },
                        new CalcIntermediate()
                        {
                            Name = "Температура воздуха",
                            Value = tAir,
                            Info = "Расчётная величина, вычислена ранее",
                            Format = "N2"
                        },
                        new CalcIntermediate()
                        {
                            Name = "Диаметр провода, м",
                            Value = dWire,
                            Info = "Расчётная величина величина",
                            Format = "N4",
                            Subresults = new List<CalcIntermediate>()
                            {
                                new CalcIntermediate()
                                {
                                    // The centimetre outer diameter is shown only as a child of
                                    // the metre diameter entry; it plays no part in the returned
                                    // value.
                                    Name = "Диаметр провода, см",
                                    Value = dWireR,
                                    Info = "Справочная величина",
                                    Format = "N2"
                                }
                            }
                        },
                        new CalcIntermediate()
                        {
                            Name = "Кинематический коэффициент вязкости воздуха",
                            Value = nuj,
                            Info = "Расчётная величина, монография с. 16"
                        },
                        new CalcIntermediate()
                        {
                            Name = "Температурный коэффициент объемного расширения воздуха, 1/С",
                            Value = 1f / (tAir + 273f),
                            Info = "Расчётная величина, монография с. 15"
                        }
                    }
                });
                inter3.Subresults.Add(new CalcIntermediate()
                {
                    Name = "Критерий Рейнольдса",
                    Value = re90,
                    Info = "Расчётная величина, монография с. 15",
                    Format = "N3"
                });
                // The Nusselt node is nested under convection, followed by the metre diameter, and
                // only then is the whole convection node attached to the caller's node.
                inter2.Subresults.Add(inter3);
                inter2.Subresults.Add(new CalcIntermediate()
                {
                    Name = "Диаметр провода, м",
                    Value = dWire,
                    Info = "Расчётная величина",
                    Format = "N6"
                });
                inter.Subresults.Add(inter2);
            }

            // The total is the plain sum of the two parts, for example 4.40 + 12.8 ≈ 17.2.
            return alfaL + alfaK;
        }
        #endregion

        #region Коэффициент теплоотдачи, учитывающий действие теплового излучения
        /// <summary>
        /// Коэффициент теплоотдачи, учитывающий действие теплового излучения
        /// </summary>
        /// <param name="tWire">Температура провода</param>
        /// <param name="tAir">Температура воздуха</param>
        public float AlfaL(float tWire, float tAir, CalcIntermediate inter = null)
        {
            // Below a 0.1-degree gap the method returns 0 instead of dividing by a near-zero
            // temperature difference in the formula below.
            if (Math.Abs(tWire - tAir) < 0.1)
            {
                return 0;
            }

            // Each temperature is shifted by 273 and divided by 100 before the fourth power, which
            // keeps the powers small in float; 70 °C gives 3.43, whose fourth power is about
            // 138.41.
            var t1 = (273 + tWire) / 100;
            var t14 = t1 * t1 * t1 * t1;

            var t2 = (273 + tAir) / 100;
            var t24 = t2 * t2 * t2 * t2;

            if (inter != null)
            {
                // These entries only add to the caller's node and do not influence the returned
                // value.
                inter.Subresults.Add(new CalcIntermediate()
                {
                    Name = "Постоянная излучения",
                    Value = Const.ERadiation,
                    Info = "Константа, монография с. 19",
                    Format = "N2"
                });
                inter.Subresults.Add(new CalcIntermediate()
                {
                    Name = "Температура провода",
                    Value = tWire,
                    Info = "Вычислена ранее",
                    Format = "N2"
                });
                inter.Subresults.Add(new CalcIntermediate()
                {
                    Name = "Температура воздуха",
                    Value = tAir,
                    Info = "Вычислена ранее",
                    Format = "N2"
                });
            }

            // The result is the difference of the scaled fourth powers divided by the plain
            // temperature difference, times a fixed factor. For tWire 70 and tAir 20: (138.41 −
            // 73.70) / 50 ≈ 1.294, times 3.402 ≈ 4.40.
            var tCoeef = 3.4020002f * (t14 - t24) / (tWire - tAir);

            return tCoeef;
        }
        #endregion

        #region Коэффициент теплоотдачи, учитывающий действие конвекции
        /// <summary>
        /// Коэффициент теплоотдачи, учитывающий действие конвекции
        /// </summary>
        /// <param name="nu">Критерий Нуссельта</param>
        /// <param name="coeffLyambdaAir">Теплопроводность воздуха</param>
        /// <param name="dWire">Диаметр провода, м</param>
        /// <returns></returns>
        public float AlfaK(float nu, float coeffLyambdaAir, float dWire)
        {
            // For example, nu 10, lambda 0.0256 and d 0.02 m give 12.8. A dWire of 0 makes the
            // float division yield infinity or NaN instead of throwing.
            return nu * coeffLyambdaAir / dWire;
        }
        #endregion


    }
}
