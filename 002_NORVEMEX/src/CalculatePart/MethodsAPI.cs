/*
 * Builds one calculator for each area of the calculation and exposes each through an
 * interface-typed property. Because every calculator receives this shared MethodsAPI, any
 * calculator can reach the others through it. All of them are made by the generic Create helper
 * with the same calculation Guid and logger. The helper hands this instance to the factory, which
 * is how SpanCalc and the others get their API reference. The properties have private setters and
 * are set only inside the constructor, so after construction the set of calculators is fixed.
 */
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

        /// <summary>
        /// Assigns the properties one at a time in the listed order. Until the constructor returns,
        /// the properties further down are still null, so any code that used API while a calculator
        /// was being created would see them unset.
        /// </summary>
        internal MethodsAPI(Guid calcId, ICalculationLogger logger)
        {
            Sags = Create<SagCalc, ISagCalc>(calcId, logger);
            Axes = Create<AxesCalc, IAxesCalc>(calcId, logger);
            Alfas = Create<AlfaCalc, IAlfaCalc>(calcId, logger);
            Sigms = Create<SigmCalc, ISigmCalc>(calcId, logger);
            Wires = Create<WireCalc, IWireCalc>(calcId, logger);
            Spans = Create<SpanCalc, ISpanCalc>(calcId, logger);
            Mechs = Create<MechCalc, IMechCalc>(calcId, logger);
            Gamma = Create<GammaCalc, IGammaCalc>(calcId, logger);
            Coeffs = Create<CoeffsCalc, ICoeffsCalc>(calcId, logger);
            Currents = Create<CurrentCalc, ICurrentCalc>(calcId, logger);
            Criterions = Create<CriterionCalc, ICriterionCalc>(calcId, logger);
            Points = Create<PointsOfWireCalc, IPointsOfWireCalc>(calcId, logger);
            LengthSpans = Create<LengthSpanCalc, ILengthSpanCalc>(calcId, logger);
            WeatherCriterions = Create<WeatherCriterionCalc, IWeatherCriterions>(calcId, logger);
            Overloads = Create<OverloadCalc, IOverloadCalc>(calcId, logger);
        }

        /// <summary>
        /// The constraints require the concrete type to implement the requested interface, and that
        /// interface to derive from Base.IApiCalc. The factory receives this MethodsAPI so the new
        /// calculator is wired to its siblings.
        /// </summary>
        private TInterface Create<Tclass, TInterface>(Guid calcId, ICalculationLogger logger) where Tclass : TInterface where TInterface : Base.IApiCalc
        {
            return new CalcFactory<Tclass, TInterface>(calcId, logger).CreateCalcFactory(this);
        }
    }
}
