/*
 * Implements the calculation's wire contract. The constructor copies a Wire entity's dimensions,
 * masses, resistivity and heating limits, sorts the wire brand into an ETypeWire group, and parses
 * an optional JSON table of temperature coefficients. Br then returns a coefficient for a wire
 * temperature, interpolating in that table when it has entries and otherwise using a constant
 * chosen by the wire group. DiameterWireEquivalent gives the diameter for the surface type,
 * computed from the outer-layer wire size and count when the surface is not normal. The
 * parameterless constructor leaves the table empty, so Br then always uses the group constant.
 */
using SYVIRO.Calculate.Contract;
using SYVIRO.Calculate.Enums;
using MvlHelper;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SYVIRO.Models.ContractModels
{
    public class WireContract :IWire
    {
        public WireContract()
        {
            BrList = null;
        }

        public Guid ID { get; set; }
        public string NameWire { get; set; }
        public float SquareSteelRated { get; set; }
        public float SquareAluminiumRated { get; set; }
        public float SquareSteel { get; set; }
        public float SquareAluminium { get; set; }
        public float DiameterWire { get; set; }
        public float Resistivity20 { get; set; }
        public float SpecificMassAluminium { get; set; }
        public float SpecificMassSteel { get; set; }
        public float BrakingForce { get; set; }
        public float B { get; set; }
        public ETypeWire TypeWire { get; set; }
        public float EmergencyHeatingTemperature { get; set; }
        public float PermissibleHeatingTemperature { get; set; }
        public int NumberOfCoils { get; set; }
        public float? Ksurface { get; set; }

        public int? ExternalWiringCount { get; set; }
        public float? ExternalWiringDiameter { get; set; }

        public ESurfaceTypeWire SurfaceType { get; set; }

        /// <summary>
        /// One table entry: temperature T and coefficient B.
        /// </summary>
        struct BrItem
        {
            public float T;
            public float B;
        }


        /// <summary>
        /// Sorted by ascending T after parsing; null means there is no table, and Br then falls
        /// back to the group constant.
        /// </summary>
        BrItem[] BrList;
        /// <summary>
        /// коэфициент температурного сопротивления
        /// </summary>
        /// <param name="Tpr">температура проволоки</param>
        /// <returns></returns>
        public float Br(float Tpr)
        {

            // With a table, a temperature at or below the first entry returns its B, and one at or
            // above the last entry returns the last B, so results never leave the table's range.
            // Anything in between is interpolated linearly. Example with entries (0, 1) and (100,
            // 3): Br(25) = 1 + (3 - 1) * 25 / 100 = 1.5, and Br(150) = 3.
            if (BrList!=null && BrList.Length>0)
            {
                var first = BrList.First();
                if (Tpr <= first.T)
                {
                    return first.B;
                }
                var last = BrList.Last();
                if (Tpr >= last.T)
                {
                    return last.B;
                }
                // Tpr lies strictly between the first and last T here and the table is sorted, so
                // some pair satisfies T[i] <= Tpr < T[i+1], and the divisor T[i+1] - T[i] is then
                // positive.
                for (int i = 0; i < (BrList.Length-1); i++)
                {
                   
                        if (BrList[i].T <= Tpr
                            && BrList[i + 1].T > Tpr)
                        {
                        return BrList[i].B +
                        (BrList[i + 1].B - BrList[i].B) * (Tpr - BrList[i].T) /
                        (BrList[i + 1].T - BrList[i].T);
                    }
                }

            }
            // Without a table, the coefficient depends only on TypeWire; ND or any other group
            // returns 0.
            float _Br = 0f;
            if (this.TypeWire == ETypeWire.TWIST_M)
            {
                _Br = 0.00403f;
            }
            else if (this.TypeWire == ETypeWire.STEP_M)
            {
                _Br = 0.00393f;
            }
            else if (this.TypeWire == ETypeWire.TWO_METAL)
            {
                _Br = 0.006f;

            }
            else if (this.TypeWire == ETypeWire.AC)
            {
                _Br = 0.00403f;

            }
            return _Br;
        }

        public float DiameterWireEquivalent
        {
            get
            {
                // A normal surface uses the plain diameter. Any other surface uses 1.33 times the
                // diameter when no outer wire diameter is known; otherwise the result is built
                // from the outer wire diameter d, the outer wire count n and the overall diameter
                // D.
                if (SurfaceType == ESurfaceTypeWire.NORMAL)
                {
                    return DiameterWire;
                }

                if (!ExternalWiringDiameter.HasValue)
                {
                    return DiameterWire * 1.33f;
                }

                var dExWire = ExternalWiringDiameter.Value;
                // d must satisfy 0 < d <= D, otherwise the getter throws instead of returning a
                // value.
                if (dExWire <= 0.0 || dExWire > DiameterWire)
                {
                    throw new Exception($"Неверное значение диаметра проволоки внешнего повива: {ExternalWiringDiameter}");
                }

                double nExWire;
                if (!ExternalWiringCount.HasValue)
                {
                    // Without a given count, n is estimated as truncate((D / d - 1) * pi); for
                    // example, D = 20 and d = 4 give truncate(12.57) = 12.
                    nExWire = Math.Truncate(((DiameterWire / dExWire) - 1) * Math.PI);
                    if (nExWire < 1.0)
                    {
                        throw new Exception("Ошибка расчета количества проволок во внешнем повиве, значение < 1");
                    }
                }
                else
                {
                    nExWire = ExternalWiringCount.Value;
                    if (nExWire < 1.0)
                    {
                        throw new Exception($"Неверное значение количества проволок во внешнем повиве: {ExternalWiringCount}");
                    }
                }

                // op = 1 - (d / (D - d))^2 / 4 turns negative once d exceeds two thirds of D, and
                // d = D makes the ratio infinite; both cases end in the exception below rather
                // than a NaN result. Example: D = 20, d = 4 and n = 12 give op = 0.984375 and a
                // result of about 25.9.
                var op = 1.0 - 0.25 * ((dExWire / (DiameterWire - dExWire)) * (dExWire / (DiameterWire - dExWire)));
                if (op < 0.0)
                {
                    throw new Exception("Ошибка расчета количества проволок во внешнем повиве, корень из отрицательного числа");
                }
                return Convert.ToSingle(nExWire * dExWire * (1.0 - Math.Asin(Math.Sqrt(op)) / Math.PI));

                //если диаметр и количество проволок заполнены, то считаем по нашим формулам
                //иначе думаем, что использована основная формула
            }
        }

        /// <summary>
        /// Copies the entity fields, with a missing NumberOfCoils becoming 0, then builds the
        /// coefficient table and picks the wire group.
        /// </summary>
        public WireContract(Wire wire)
        {
            BrakingForce = wire.BrakingForce;
            SpecificMassAluminium = wire.SpecificMassAluminium;
            SpecificMassSteel = wire.SpecificMassSteel;
            Resistivity20 = wire.Resistivity20;
            DiameterWire = wire.Diameter;
            SquareAluminium = wire.SquareAluminium;
            SquareAluminiumRated = wire.SquareAluminiumRated;
            SquareSteel = wire.SquareSteel;
            SquareSteelRated = wire.SquareSteelRated;
            NameWire = wire.Name;
            this.EmergencyHeatingTemperature = wire.EmergencyHeatingTemperature;
            this.PermissibleHeatingTemperature = wire.PermissibleHeatingTemperature;
            this.NumberOfCoils = wire.NumberOfCoils ?? 0;
            this.Ksurface = wire.Ksurface;
            this.ExternalWiringCount = wire.ExternalWiringCount;
            this.ExternalWiringDiameter = wire.ExternalWiringDiameter;
            this.SurfaceType = wire.SurfaceType;
            
            BrList = null;
            // CoeffBr is read as a JSON array of objects with string fields temper and br. Each br
            // is parsed first with a dot as the decimal separator and then with a comma, and each
            // temper has its commas replaced by dots before parsing; for example, temper '20' with
            // br '0,004' yields T = 20 and B = 0.004.
            if (!String.IsNullOrWhiteSpace(wire.CoeffBr))
            {
                try
                {

                    var def = new[] {
                        new
                        {
                            temper = "",
                            br = "",
                        }
                    };
                    var jbr = JsonConvert.DeserializeAnonymousType(wire.CoeffBr, def);
                    var listbr = new List<BrItem>();
                    var nfi = new NumberFormatInfo();
                    nfi.NumberDecimalSeparator = ".";
                    var nfi2 = new NumberFormatInfo();
                    nfi2.NumberDecimalSeparator = ",";
                    foreach (var i in jbr)
                    {
                        float b;
                        if (!Single.TryParse(i.br, NumberStyles.Float, nfi, out b)
                            && !Single.TryParse(i.br, NumberStyles.Float, nfi2, out b))
                        {
                            throw new Exception("невозможно преобразовать строку в число");
                        }
                        listbr.Add(new BrItem()
                        {
                            T = Single.Parse(i.temper.Replace(',', '.'), nfi),
                            B = b
                        });

                    }

                    BrList = listbr.OrderBy(o => o.T).ToArray();
                }
                catch (Exception ex)
                {
                    BrList = null;
                    throw new Exception("Ошибка преобразования коэфициентов температурного сопротивления: `" + wire.CoeffBr + "`, "+ ex.Message);
                }
            }
            // Maps brand IDs from GuideHelper.WireBrand to the groups Br uses; an unlisted brand
            // becomes ND, which yields a coefficient of 0 when the wire has no table.
            if (wire.TypeWireId == GuideHelper.WireBrand.A ||
                wire.TypeWireId == GuideHelper.WireBrand.AACSR ||
                wire.TypeWireId == GuideHelper.WireBrand.AG ||
                wire.TypeWireId == GuideHelper.WireBrand.AGKP ||
                wire.TypeWireId == GuideHelper.WireBrand.AH ||
                wire.TypeWireId == GuideHelper.WireBrand.AHKP ||
                wire.TypeWireId == GuideHelper.WireBrand.AKP)
                this.TypeWire = ETypeWire.TWIST_M;
            else if (wire.TypeWireId == GuideHelper.WireBrand.C || wire.TypeWireId == GuideHelper.WireBrand.PS ||
                     wire.TypeWireId == GuideHelper.WireBrand.PSO)
                this.TypeWire = ETypeWire.TWO_METAL;
            else if (wire.TypeWireId == GuideHelper.WireBrand.M)
                this.TypeWire = ETypeWire.STEP_M;
            else if (wire.TypeWireId == GuideHelper.WireBrand.AC || wire.TypeWireId == GuideHelper.WireBrand.ACK ||
                     wire.TypeWireId == GuideHelper.WireBrand.ACKC ||
                     wire.TypeWireId == GuideHelper.WireBrand.ACKP)
                this.TypeWire = ETypeWire.AC;
            else
                this.TypeWire = ETypeWire.ND;
        }
    }
}
