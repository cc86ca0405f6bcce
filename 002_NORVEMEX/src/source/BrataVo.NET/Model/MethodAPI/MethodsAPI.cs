using SYVIRO.Calculate.CalculatePart.Alfa;
using SYVIRO.Calculate.CalculatePart.Axes;
using SYVIRO.Calculate.CalculatePart.Coeffs;
using SYVIRO.Calculate.CalculatePart.Criterions;
using SYVIRO.Calculate.CalculatePart.Currents;
using SYVIRO.Calculate.CalculatePart.Gammas;
using SYVIRO.Calculate.CalculatePart.LengthSpan;
using SYVIRO.Calculate.CalculatePart.Mech;
using SYVIRO.Calculate.CalculatePart.Overload;
using SYVIRO.Calculate.CalculatePart.PointsOfWire;
using SYVIRO.Calculate.CalculatePart.Sags;
using SYVIRO.Calculate.CalculatePart.Sigm;
using SYVIRO.Calculate.CalculatePart.Span;
using SYVIRO.Calculate.CalculatePart.Wires;
using SYVIRO.Calculate.CalculatePart.WeatherCriterions;
using SYVIRO.Calculate.Logger;
using BrataVo.CalculatePart.Overload;
using System;

namespace SYVIRO.Calculate.CalculatePart
{
    internal class MethodsAPI
    {
        internal ISagCalc Sags { get; private set; }
        internal IAxesCalc Axes { get; private set; }
        internal ISpanCalc Spans { get; private set; }
        internal IMechCalc Mechs { get; private set; }
        internal IAlfaCalc Alfas { get; private set; }
        internal ISigmCalc Sigms { get; private set; }
        internal IWireCalc Wires { get; private set; }
        internal IGammaCalc Gamma { get; private set; }
        internal ICoeffsCalc Coeffs { get; private set; }
        internal ICurrentCalc Currents { get; private set; }
        internal IPointsOfWireCalc Points { get; private set; }
        internal ICriterionCalc Criterions { get; private set; }
        internal ILengthSpanCalc LengthSpans { get; private set; }
        internal IWeatherCriterions WeatherCriterions { get; private set; }
        internal IOverloadCalc Overloads { get; private set; }

        internal MethodsAPI(Guid calcId, ICalculationLogger logger)
        {
            Sags = new SagCalc(this);
            Axes = new AxesCalc(this);
            Alfas = new AlfaCalc(this);
            Sigms = new SigmCalc(this);
            Wires = new WireCalc(this);
            Spans = new SpanCalc(this);
            Mechs = new MechCalc(this);
            Gamma = new GammaCalc(this);
            Coeffs = new CoeffsCalc(this);
            Currents = new CurrentCalc(this);
            Criterions = new CriterionCalc(this);
            Points = new PointsOfWireCalc(this);
            LengthSpans = new LengthSpanCalc(this);
            WeatherCriterions = new WeatherCriterionCalc(this);
            Overloads = new OverloadCalc(this);
        }
    }
}
