/*
 * Unit tests of the calculation library, run without the web site. Helpers build a 300 m level
 * span of an АС-240/32 wire and wrap it in a SpanContract with one measured wire point at
 * mid-span. Each test runs the instance API (CalculateApiN, logging switched off) or the static
 * CalculateAPI and compares the result with a formula evaluated in the test. Expected tensions
 * come from the sag formula σ0 = γ·L²/(8·f) or from solving the wire's equation of state by
 * bisection. Searches that could loop run in tasks with timeouts, and the last tests check the
 * logging proxy's exceptions and synchronization context.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MvlHelper;
using SYVIRO.Calculate;
using SYVIRO.Calculate.Contract;
using SYVIRO.Calculate.Enums;
using SYVIRO.Calculate.Logger.Attributes;
using SYVIRO.Calculate.Models;
using SYVIRO.Models;
using SYVIRO.Models.ContractModel;
using SYVIRO.Models.ContractModels;
using Xunit;

namespace SYVIRO.Tests
{
    /// <summary>
    /// Расчёт пролёта так, как его собирает CalculationController: сущности Wire и Span, обёрнутые в контракты
    /// </summary>
    public class SpanCalculationTests
    {
        // АС-240/32: 921 кг/км на 272 мм2
        public static Wire Wire240() => new Wire
        {
            Id = Guid.NewGuid(), Name = "АС-240/32", TypeWireId = GuideHelper.WireBrand.AC,
            SquareAluminiumRated = 240, SquareSteelRated = 32, SquareAluminium = 244, SquareSteel = 31.7f,
            Diameter = 2.16f, Resistivity20 = 0.1182f, SpecificMassAluminium = 671, SpecificMassSteel = 250,
            BrakingForce = 75050, NumberOfCoils = 2, EmergencyHeatingTemperature = 90, PermissibleHeatingTemperature = 70
        };

        /// <summary>
        /// Both supports are 20 m high at the same 100 m altitude, so the chord is level. A wire
        /// point at height h in the middle then gives a sag of 20 - h, for example 5 m for h = 15.
        /// </summary>
        public static Span Span300(Wire wire) => new Span
        {
            Id = Guid.NewGuid(), NumberSupport1 = "1", NumberSupport2 = "2", CountWire = 1, LengthSpan = 300,
            Altitude1 = 100, Altitude2 = 100, HeightSupport1 = 20, HeightSupport2 = 20, GeographicLatitude = 60,
            Wire = wire, WireId = wire.Id
        };

        /// <summary>Условия замера, как их строит контроллер из MeteringCondition: одна точка провода в середине пролёта</summary>
        public static SpanContract Contract(Span span, float wireHeightAtMiddle, float airTemperature = 20, float current = 0)
        {
            // Still air, no ice and a wire temperature equal to the air temperature. The single
            // measured point lies at half the span length and takes the first support's altitude.
            var condition = new Condition
            {
                AirTemperature = airTemperature, Sigm0 = 0, SpecificWeightIce = 0, WallIce = 0, WindDirection = 90,
                TheCurent = current, WindSpeed = 0, WireTemperature = airTemperature, DateCreate = new DateTime(2021, 6, 15),
                TypeAirPolution = ETypeAir.NotInclude,
                PointsBuildingSpan = new List<IPointMeasuring>
                {
                    new PointBuildingSpan { Id = Guid.NewGuid(), Distance = span.LengthSpan / 2, Height = wireHeightAtMiddle, Altitude = span.Altitude1 }
                }
            };
            // Copies the span's geometry, regions and wire into the contract. It fixes the ground
            // clearance norm at 7 with I0 current and Tmax temperature norming, and starts with
            // empty barrier and relief lists.
            return new SpanContract
            {
                ID = span.Id, SortNumber = span.SortNumber, AllowableDistanceGround = 7, CurrentNorming = EDistanceCurrentNorming.I0,
                TemperatureNorming = EDistanceTemperatureNorming.Tmax, HeightSupport1 = span.HeightSupport1, HeightSupport2 = span.HeightSupport2,
                LengthSpan = span.LengthSpan, Altitude1 = span.Altitude1, Altitude2 = span.Altitude2, NumberSupport1 = span.NumberSupport1,
                NumberSupport2 = span.NumberSupport2, CountWire = span.CountWire, Phase = span.Phase, IndexAreaDownWind = (EWindRegion)span.IndexAreaDownWind,
                IndexAreaIce = (EIceRegion)span.IndexAreaIce, GeographicLatitude = span.GeographicLatitude, OrientationSpan = span.OrientationSpan,
                Wire = new WireContract(span.Wire), Condition = condition, Barriers = new List<IBarrier>(), Reliefs = new List<IRelief>()
            };
        }

        /// <summary>
        /// Builds a new calculator on each call, with its logger switched off.
        /// </summary>
        private static CalculateApiN<LoggerCalculateHelper<MVLContext>> Api() =>
            new CalculateApiN<LoggerCalculateHelper<MVLContext>>(new LoggerCalculateHelper<MVLContext>("Тест", "ИА", ELogLevel.SwitchOff));

        [Fact]
        public void SpanCalculation_GivesTensionSagAndWireTemperatureOfHandCalculation()
        {
            var span = Contract(Span300(Wire240()), wireHeightAtMiddle: 15);
            var api = Api();

            // удельная нагрузка от веса провода γ = 9,81·m/(1000·S), σ0 = γ·L²/(8·f) при стреле провеса f = 20 - 15 = 5 м
            var gamma = 9.81 * 921 / (1000 * 272.0);
            // γ ≈ 0.0332 and f = 5 m give σ0 ≈ 74.7, which is expected at the measured 20 °C.
            var sigm0 = gamma * 300 * 300 / (8 * 5);
            Assert.Equal(sigm0, api.GetTensionWire(20, span).Value, 2);

            // CalculateSpan without a second argument uses the contract's own measured condition.
            var result = api.CalculateSpan(span);
            // без тока и без солнечного нагрева провод имеет температуру воздуха, стрела - замеренную
            Assert.Equal(20, result.Tpro, 1);
            Assert.Equal(5, result.SagMax, 1);
        }

        [Fact]
        public void SpanCalculation_UnderTheWorstConditionsOfTheLine_GivesTheirPermissibleCurrent()
        {
            var own = Api().CalculateSpan(Contract(Span300(Wire240()), wireHeightAtMiddle: 15));
            // The second run uses an identical span but passes the worst conditions for Tmax
            // norming at 40 °C in place of the measured ones.
            var worst = Api().CalculateSpan(Contract(Span300(Wire240()), wireHeightAtMiddle: 15), Condition.WorstConditions(EDistanceTemperatureNorming.Tmax, 40));

            // при +40 °C и солнце провод держит меньший ток, чем при замере (+20 °C); температура провода - по замеру
            Assert.True(worst.Imdd < own.Imdd - 50, $"{worst.Imdd} при +40 °C, {own.Imdd} при замере");
            // Tpro is expected to be the same in both runs: the substituted conditions change the
            // permissible current, not the wire temperature.
            Assert.Equal(own.Tpro, worst.Tpro, 2);
        }

        [Fact]
        public void MechCalculation_OfASpanWithoutMeasuredPoint_ReportsTheCause()
        {
            var span = Contract(Span300(Wire240()), wireHeightAtMiddle: 15);
            // Without a measured point the sag, and so the tension, cannot be found.
            span.Condition.PointsBuildingSpan.Clear();

            Assert.Contains("точкам замера", Assert.Throws<Exception>(() => Api().CalculateMechAll(20, span)).Message);
        }

        [Fact]
        public void TerminalEquipment_OfALineWithAFaultySpan_ReportsItsCause()
        {
            var line = new LineContract { Name = "ВЛ 110 кВ", From = "А", To = "Б", VoltageClassName = "110" };
            // The first span is valid; only the second, whose wire is 5 m above the chord, should
            // fail.
            line.Spans.Add(Contract(Span300(Wire240()), wireHeightAtMiddle: 15));
            // провод в середине пролёта выше прямой между точками подвеса
            line.Spans.Add(Contract(Span300(Wire240()), wireHeightAtMiddle: 25));

            // ToString includes inner exceptions, so the cause is found even when it is wrapped.
            // ThrowsAny accepts any exception type.
            Assert.Contains("выше прямой", Assert.ThrowsAny<Exception>(() => Api().CalculateTerminalEquipment(line)).ToString());
        }

        [Fact]
        public void WireTemperature_OfASunnySpanHighAboveTheSea_IsRaisedByTheAltitudeCoefficient()
        {
            var low = Contract(Span300(Wire240()), wireHeightAtMiddle: 15);
            var high = Span300(Wire240());
            // Both supports are raised to 1000 m, while the low span stays at 100 m.
            high.Altitude1 = high.Altitude2 = 1000;
            var highContract = Contract(high, wireHeightAtMiddle: 15);
            // Both contracts are switched to sunny, so solar heating applies to each and only the
            // altitude differs.
            low.Condition.TypeAirPolution = highContract.Condition.TypeAirPolution = ETypeAir.Sunny;

            // kвл = 0,116·lg(1000) + 0,752 = 1,1: солнечный нагрев на 10 % больше
            Assert.True(Api().GetTemperatureWire(highContract) > Api().GetTemperatureWire(low) + 0.3);
        }

        [Fact]
        public void StaticApi_WireTemperature_IsOfTheMeasuredAir()
        {
            // без тока и без солнечного нагрева провод имеет температуру воздуха замера
            Assert.Equal(20, CalculateAPI.GetTemperatureWire(Contract(Span300(Wire240()), wireHeightAtMiddle: 15)), 0);
        }

        [Fact]
        public void StaticApi_SpanCalculation_OfASpanWithoutMeasuredPoint_Throws()
        {
            var span = Contract(Span300(Wire240()), wireHeightAtMiddle: 15);
            span.Condition.PointsBuildingSpan.Clear();

            // Unlike the instance API test, any exception type is accepted here.
            Assert.ThrowsAny<Exception>(() => CalculateAPI.CalculateSpan(span));
        }

        [Fact]
        public void LogString_OfAStepContainingItself_IsWritten()
        {
            var step = new CalcIntermediate { Name = "Шаг" };
            // The step lists itself among its subresults, a cycle that GetStringValue must stop at
            // instead of recursing without end.
            step.Subresults.Add(step);

            Assert.Contains("Шаг", SYVIRO.Calculate.Extension.ObjectExtension.GetStringValue(step));
        }

        [Fact]
        public void SpanOverload_OfAThinWireInAStrongWindAfterAnHour_Finishes()
        {
            // The thinner АС-70/11 has about 3.6 times the resistance of АС-240/32 (0.422 against
            // 0.1182), so it heats faster under current.
            var wire = new Wire
            {
                Id = Guid.NewGuid(), Name = "АС-70/11", TypeWireId = GuideHelper.WireBrand.AC, SquareAluminiumRated = 70, SquareSteelRated = 11,
                SquareAluminium = 68, SquareSteel = 11.3f, Diameter = 1.14f, Resistivity20 = 0.422f, SpecificMassAluminium = 188, SpecificMassSteel = 88,
                BrakingForce = 24130, NumberOfCoils = 2, EmergencyHeatingTemperature = 90, PermissibleHeatingTemperature = 70
            };
            var span = Span300(wire);
            span.LengthSpan = 250;
            span.GeographicLatitude = 55;
            span.OrientationSpan = 30;
            // Starts from the default worst conditions and then overrides air temperature to 25 °C
            // and wind speed to 20.
            var condition = Condition.WorstConditions();
            condition.AirTemperature = 25;
            condition.WindSpeed = 20;

            // при шаге 100 с после 2000 с температура провода перескакивает через заданную между соседними токами: подбор тока не должен зацикливаться
            var overload = Task.Run(() => Api().CalculateSpanOverloadCurrent(Contract(span, wireHeightAtMiddle: 13), 3600, 90, condition).OverloadCurrent);
            // The calculation runs in a task and the test waits at most one minute. On timeout the
            // test fails, though the task keeps running in the background because Wait does not
            // cancel it.
            Assert.True(overload.Wait(TimeSpan.FromMinutes(1)), "расчёт тока перегрузки не закончился");
            Assert.True(overload.Result > 0);
        }

        [Theory]
        [InlineData("ru-RU")]
        [InlineData("en-US")] // коэффициент 0.81 из таблицы не должен читаться как 81 при точке - десятичном разделителе
        public void TerminalEquipmentByPue_ReadsPue7CurrentTable(string cultureName)
        {
            // Saves the current culture so the finally block can restore it for the code that runs
            // next on this thread.
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo(cultureName);
            try
            {
                var line = new LineContract { Name = "ВЛ 110 кВ", From = "А", To = "Б", VoltageClassName = "110" };
                line.Spans.Add(Contract(Span300(Wire240()), wireHeightAtMiddle: 15));

                // Pue mode is expected to read the permissible currents from the PUE-7 table.
                var result = Api().CalculateTerminalEquipment(line, ECalculateMinCurrentMode.Pue);

                // ПУЭ-7, табл. 1.3.29: АС-240/32 - 605 А при +25 °C; табл. 1.3.3: при +40 °C коэффициент 0,81
                var wireRows = result.Terminals.Where(x => x.Type == ETypeTerminal.WireSpan && x.SpanName == "1-2").ToList();
                // At +25 °C the table value 605 is expected unchanged.
                Assert.Equal(605, wireRows.First(x => x.Temperature == ETemperatureTerminal.Temp25).Current, 1);
                // At +40 °C the value is scaled to 605·0.81 ≈ 490.1, and this must hold under both
                // cultures.
                Assert.Equal(605 * 0.81, wireRows.First(x => x.Temperature == ETemperatureTerminal.Temp40).Current, 1);
            }
            finally
            {
                // Restores the saved culture even when an assertion fails.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void SpanMech_AtAHotterWire_UsesTheSteelAluminiumExpansionCoefficient()
        {
            var span = Contract(Span300(Wire240()), wireHeightAtMiddle: 15);
            // Mechanical state at a wire temperature of 70 °C, 50 degrees above the measured 20
            // °C.
            var result = Api().CalculateMechAll(70, span);

            // уравнение состояния: σ - Eγ²L²/(24σ²) = σ0 - Eγ²L²/(24σ0²) - αE(t - t0),
            // α = (αст·Eст + n·αал·Eал)/(Eст + n·Eал), n = 240/32
            double n = 240 / 32.0, e = 8450, gamma = 9.81 * 921 / (1000 * 272.0), l = 300;
            // With n = 7.5: α = (0.24 + 1.08675)/(20000 + 47250) ≈ 1.97·10⁻⁵ per degree.
            double alfa = (12e-6 * 20000 + n * 23e-6 * 6300) / (20000 + n * 6300);
            double sigm0 = gamma * l * l / (8 * 5);
            // This is the right side of the equation of state at 70 °C. Heating lowers it, so the
            // hotter wire's tension lies below sigm0.
            double right = sigm0 - e * gamma * gamma * l * l / (24 * sigm0 * sigm0) - alfa * e * (70 - 20);
            // For positive σ, σ - Eγ²L²/(24σ²) grows with σ, so bisection on [1, sigm0] converges.
            // After 100 halvings the interval is far narrower than the one-decimal tolerance.
            double lo = 1, hi = sigm0;
            for (int i = 0; i < 100; i++)
            {
                double mid = (lo + hi) / 2;
                if (mid - e * gamma * gamma * l * l / (24 * mid * mid) > right) hi = mid; else lo = mid;
            }
            Assert.Equal(lo, result.Sigm0, 1);
        }

        /// <summary>Расчёт старого API в отдельной задаче: зацикливание подбора напряжения - провал, а не зависание</summary>
        private static T Finished<T>(Func<T> calculation)
        {
            // A calculation that never ends keeps its task running after the timeout, but the test
            // fails after 30 s instead of hanging.
            var task = Task.Run(calculation);
            Assert.True(task.Wait(TimeSpan.FromSeconds(30)), "подбор напряжения по стреле не закончился");
            return task.Result;
        }

        [Fact]
        public void LegacyCurrentMaximum_CountsTheSolarHeatWithTheSineOfTheSunAngle()
        {
            var span = Contract(Span300(Wire240()), wireHeightAtMiddle: 15);
            ((Condition)span.Condition).TypeAirPolution = ETypeAir.Other;
            // The two calls differ only in the pollution type, Other against Sunny.
            var withoutSun = CalculateAPI.CurrentMaximum(span);
            ((Condition)span.Condition).TypeAirPolution = ETypeAir.Sunny;
            var withSun = CalculateAPI.CurrentMaximum(span);

            // I² = (Pv - Pc)/Rn: разность квадратов токов даёт нагрев солнцем Pc = 0,6·d·Wp·sin ψ / 100 (июнь, высота до 150 м)
            double hc = 113.5 - 60;
            // With hc = 53.5 the polynomial gives wp ≈ 979.
            double wp = 250.874 + 27.637 * hc - 0.3394 * hc * hc + 0.0014435 * hc * hc * hc;
            // cos 180° = -1, so ψ = 180° - hc = 126.5° and sin ψ = sin 53.5° ≈ 0.804.
            double psi = Math.Acos(Math.Cos(hc * Math.PI / 180) * Math.Cos(180 * Math.PI / 180));
            // Resistance per metre at 90 °C, taken from the 20 °C value and the wire's coefficient
            // B.
            double rn = span.Wire.Resistivity20 / 1000 * (1 + span.Wire.B * (90 - 20));
            // Expected solar heat is 0.6·2.16·979·0.804/100 ≈ 10.2. The difference of the squared
            // currents times rn must match it to one decimal.
            Assert.Equal(0.6 * 2.16 * wp * Math.Sin(psi) / 100, (withoutSun * withoutSun - withSun * withSun) * rn, 1);
        }

        [Fact]
        public void LegacyTension_OfAMeasuredSag_IsFoundAndFinishes()
        {
            // The air at 25 °C is both the measured and the requested temperature, so no
            // temperature shift enters. σ0 = 0.003386·90000/40 ≈ 7.62, without the 9.81 factor
            // used by the new API.
            var span = Contract(Span300(Wire240()), wireHeightAtMiddle: 15, airTemperature: 25);

            // σ0 = γ·L²/(8·f) в кгс/мм² (γ = m/(1000·S)) при той же температуре
            Assert.Equal(921 / (1000 * 272.0) * 300 * 300 / (8 * 5), Finished(() => CalculateAPI.GetTensionWire(25, span)).Value, 1);
        }

        [Fact]
        public void LegacyTension_OfAnInclinedSpan_IsThatOfItsMidSpanSag()
        {
            var inclined = Span300(Wire240());
            // Only the second support is raised, by 10 m; the expected value is the same ≈ 7.62 as
            // for the level span.
            inclined.Altitude2 = 110;
            var span = Contract(inclined, wireHeightAtMiddle: 15, airTemperature: 25);

            // стрела 5 м посередине наклонного пролёта (земля посередине на 105 м) даёт то же σ0 = γ·L²/(8·f)
            Assert.Equal(921 / (1000 * 272.0) * 300 * 300 / (8 * 5), Finished(() => CalculateAPI.GetTensionWire(25, span)).Value, 1);
        }

        [Fact]
        public void LegacyMech_OnFlatGroundWithoutReliefPoints_GivesTheClearanceUnderTheLowestPoint()
        {
            var span = Contract(Span300(Wire240()), wireHeightAtMiddle: 15, airTemperature: 25);

            // Runs through Finished, so a tension search that never ends fails the test after 30
            // s.
            var result = Finished(() => CalculateAPI.CalculateMechAll(25, span));

            // ровная земля от опоры до опоры: наименьший габарит - высота подвеса без стрелы провеса
            Assert.Equal(20 - result.SagMax, result.HgroundMin, 1);
        }

        [Fact]
        public void LegacyTension_MeasuredInWind_IsBroughtToTheWindlessLoad()
        {
            // Wind during the measurement adds a horizontal load, so the measured sag reflects the
            // combined load, not the weight alone.
            var span = Contract(Span300(Wire240()), wireHeightAtMiddle: 15, airTemperature: 25);
            ((Condition)span.Condition).WindSpeed = 25;

            // γ ветра = 0,625·10⁻⁴·α·Cx·kl·10d·v² (α = 0,85 при 25 м/с, Cx = 1,1 при d ≥ 2 см), стрела 5 м под γ6 = √(γ1² + γ4²),
            // затем уравнение состояния к γ1 при той же температуре, E = (Eст + n·Eал)/(1 + n)
            double s = 272, l = 300, e = (20000 + 7.5 * 6300) / 8.5, g1 = 921 / 1000.0 / s;
            // The wind load is 0.625·10⁻⁴·0.85·1.1·21.6·625 ≈ 0.789 against the weight of 0.921.
            // The combined load is ≈ 1.213, so g6 ≈ 0.00446.
            double g6 = Math.Sqrt(0.921 * 0.921 + Math.Pow(0.625e-4 * 0.85 * 1.1 * 21.6 * 25 * 25, 2)) / s;
            // Tension under the combined load from the 5 m sag: ≈ 10.0.
            double sigmW = g6 * l * l / (8 * 5);
            // Both states share one temperature, so the equation has no αE(t - t0) term; E ≈ 7912
            // here.
            double right = sigmW - e * g6 * g6 * l * l / (24 * sigmW * sigmW);
            // The windless load is lighter, so the root lies between 0.1 and sigmW and the
            // expected tension is below ≈ 10.0.
            double lo = 0.1, hi = sigmW;
            for (int i = 0; i < 100; i++)
            {
                double mid = (lo + hi) / 2;
                if (mid - e * g1 * g1 * l * l / (24 * mid * mid) > right) hi = mid; else lo = mid;
            }
            Assert.Equal(lo, Finished(() => CalculateAPI.GetTensionWire(25, span)).Value, 1);
        }

        [Fact]
        public void LegacyMech_OfAMeasuredSag_GivesTheTensionOfTheUnitLoad()
        {
            // CalculateMechAll's Sigm0 is expected to equal the sag-based tension ≈ 7.62.
            var span = Contract(Span300(Wire240()), wireHeightAtMiddle: 15, airTemperature: 25);

            // нагрузка на единицу сечения γ = m/(1000·S), как у натяжения по стреле
            Assert.Equal(921 / (1000 * 272.0) * 300 * 300 / (8 * 5), Finished(() => CalculateAPI.CalculateMechAll(25, span)).Sigm0, 1);
        }

        [Fact]
        public void LegacyMech_OfAnIcedWireInWind_KeepsTheTensionOfItsOwnState()
        {
            var span = Contract(Span300(Wire240()), wireHeightAtMiddle: 15, airTemperature: 25);
            var condition = (Condition)span.Condition;
            // Adds ice and wind to the measured state; GetTensionWire and CalculateMechAll are
            // then both run at the same 25 °C.
            condition.WallIce = 1;
            condition.SpecificWeightIce = 0.9f;
            condition.WindSpeed = 25;

            // режим гололёда с ветром при 25 °C пересчитывается сам в себя: Cx = 1,2 у провода с гололёдом в обеих нагрузках
            var tension = Finished(() => CalculateAPI.GetTensionWire(25, span)).Value;
            // Both results come from the same state, so they must agree to one decimal.
            Assert.Equal(tension, Finished(() => CalculateAPI.CalculateMechAll(25, span)).Sigm0, 1);
        }

        /// <summary>
        /// Interface wrapped by LoggingAdvice in the two proxy tests below.
        /// </summary>
        public interface IFailing
        {
            int Fail();
        }

        private class Failing : IFailing
        {
            /// <summary>
            /// Always throws, so the test can see how the proxy passes on a failing call.
            /// </summary>
            public int Fail() => throw new InvalidOperationException("сбой");
        }

        /// <summary>
        /// Empty subclass; its identity lets the test tell the caller's context apart from any
        /// other.
        /// </summary>
        private class CallerContext : SynchronizationContext
        {
        }

        [Fact]
        public void LoggingProxy_WithoutLogging_ThrowsTheMethodsOwnException()
        {
            // Creates the proxy with no loggers and log level None.
            var proxy = LoggingAdvice<IFailing>.Create(new Failing(), null, null, ELogLevel.None);

            var ex = Assert.Throws<InvalidOperationException>(() => proxy.Fail());
            // The stack trace must include Failing.Fail, which shows the exception caught is the
            // one the method threw, not one created by the proxy.
            Assert.Contains(nameof(Failing.Fail), ex.StackTrace);
        }

        [Fact]
        public void LoggingProxy_KeepsTheCallersSynchronizationContext()
        {
            var context = SynchronizationContext.Current;
            var caller = new CallerContext();
            // Installs a known context before creating the proxy. The finally block restores the
            // previous one for the code that runs next on this thread.
            SynchronizationContext.SetSynchronizationContext(caller);
            try
            {
                LoggingAdvice<IFailing>.Create(new Failing(), null, null);
                // Creating the proxy must leave the caller's context current.
                Assert.Same(caller, SynchronizationContext.Current);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
            }
        }
    }
}
