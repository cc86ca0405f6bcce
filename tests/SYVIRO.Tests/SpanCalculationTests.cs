using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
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

        public static Span Span300(Wire wire) => new Span
        {
            Id = Guid.NewGuid(), NumberSupport1 = "1", NumberSupport2 = "2", CountWire = 1, LengthSpan = 300,
            Altitude1 = 100, Altitude2 = 100, HeightSupport1 = 20, HeightSupport2 = 20, GeographicLatitude = 60,
            Wire = wire, WireId = wire.Id
        };

        /// <summary>Условия замера, как их строит контроллер из MeteringCondition: одна точка провода в середине пролёта</summary>
        public static SpanContract Contract(Span span, float wireHeightAtMiddle, float airTemperature = 20, float current = 0)
        {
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

        private static CalculateApiN<LoggerCalculateHelper<MVLContext>> Api() =>
            new CalculateApiN<LoggerCalculateHelper<MVLContext>>(new LoggerCalculateHelper<MVLContext>("Тест", "ИА", ELogLevel.SwitchOff));

        [Fact]
        public void SpanCalculation_GivesTensionSagAndWireTemperatureOfHandCalculation()
        {
            var span = Contract(Span300(Wire240()), wireHeightAtMiddle: 15);
            var api = Api();

            // удельная нагрузка от веса провода γ = 9,81·m/(1000·S), σ0 = γ·L²/(8·f) при стреле провеса f = 20 - 15 = 5 м
            var gamma = 9.81 * 921 / (1000 * 272.0);
            var sigm0 = gamma * 300 * 300 / (8 * 5);
            Assert.Equal(sigm0, api.GetTensionWire(20, span).Value, 2);

            var result = api.CalculateSpan(span);
            // без тока и без солнечного нагрева провод имеет температуру воздуха, стрела - замеренную
            Assert.Equal(20, result.Tpro, 1);
            Assert.Equal(5, result.SagMax, 1);
        }

        [Fact]
        public void SpanCalculation_UnderTheWorstConditionsOfTheLine_GivesTheirPermissibleCurrent()
        {
            var own = Api().CalculateSpan(Contract(Span300(Wire240()), wireHeightAtMiddle: 15));
            var worst = Api().CalculateSpan(Contract(Span300(Wire240()), wireHeightAtMiddle: 15), Condition.WorstConditions(EDistanceTemperatureNorming.Tmax, 40));

            // при +40 °C и солнце провод держит меньший ток, чем при замере (+20 °C); температура провода - по замеру
            Assert.True(worst.Imdd < own.Imdd - 50, $"{worst.Imdd} при +40 °C, {own.Imdd} при замере");
            Assert.Equal(own.Tpro, worst.Tpro, 2);
        }

        [Fact]
        public void MechCalculation_OfASpanWithoutMeasuredPoint_ReportsTheCause()
        {
            var span = Contract(Span300(Wire240()), wireHeightAtMiddle: 15);
            span.Condition.PointsBuildingSpan.Clear();

            Assert.Contains("точкам замера", Assert.Throws<Exception>(() => Api().CalculateMechAll(20, span)).Message);
        }

        [Fact]
        public void TerminalEquipment_OfALineWithAFaultySpan_ReportsItsCause()
        {
            var line = new LineContract { Name = "ВЛ 110 кВ", From = "А", To = "Б", VoltageClassName = "110" };
            line.Spans.Add(Contract(Span300(Wire240()), wireHeightAtMiddle: 15));
            // провод в середине пролёта выше прямой между точками подвеса
            line.Spans.Add(Contract(Span300(Wire240()), wireHeightAtMiddle: 25));

            Assert.Contains("выше прямой", Assert.ThrowsAny<Exception>(() => Api().CalculateTerminalEquipment(line)).ToString());
        }

        [Fact]
        public void WireTemperature_OfASunnySpanHighAboveTheSea_IsRaisedByTheAltitudeCoefficient()
        {
            var low = Contract(Span300(Wire240()), wireHeightAtMiddle: 15);
            var high = Span300(Wire240());
            high.Altitude1 = high.Altitude2 = 1000;
            var highContract = Contract(high, wireHeightAtMiddle: 15);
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

            Assert.ThrowsAny<Exception>(() => CalculateAPI.CalculateSpan(span));
        }

        [Fact]
        public void LogString_OfAStepContainingItself_IsWritten()
        {
            var step = new CalcIntermediate { Name = "Шаг" };
            step.Subresults.Add(step);

            Assert.Contains("Шаг", SYVIRO.Calculate.Extension.ObjectExtension.GetStringValue(step));
        }

        [Fact]
        public void SpanOverload_OfAThinWireInAStrongWindAfterAnHour_Finishes()
        {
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
            var condition = Condition.WorstConditions();
            condition.AirTemperature = 25;
            condition.WindSpeed = 20;

            // при шаге 100 с после 2000 с температура провода перескакивает через заданную между соседними токами: подбор тока не должен зацикливаться
            var overload = Task.Run(() => Api().CalculateSpanOverloadCurrent(Contract(span, wireHeightAtMiddle: 13), 3600, 90, condition).OverloadCurrent);
            Assert.True(overload.Wait(TimeSpan.FromMinutes(1)), "расчёт тока перегрузки не закончился");
            Assert.True(overload.Result > 0);
        }

        [Fact]
        public void TerminalEquipmentByPue_ReadsPue7CurrentTable()
        {
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("ru-RU");
            try
            {
                var line = new LineContract { Name = "ВЛ 110 кВ", From = "А", To = "Б", VoltageClassName = "110" };
                line.Spans.Add(Contract(Span300(Wire240()), wireHeightAtMiddle: 15));

                var result = Api().CalculateTerminalEquipment(line, ECalculateMinCurrentMode.Pue);

                // ПУЭ-7, табл. 1.3.29: АС-240/32 - 605 А при +25 °C; табл. 1.3.3: при +40 °C коэффициент 0,81
                var wireRows = result.Terminals.Where(x => x.Type == ETypeTerminal.WireSpan && x.SpanName == "1-2").ToList();
                Assert.Equal(605, wireRows.First(x => x.Temperature == ETemperatureTerminal.Temp25).Current, 1);
                Assert.Equal(605 * 0.81, wireRows.First(x => x.Temperature == ETemperatureTerminal.Temp40).Current, 1);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
