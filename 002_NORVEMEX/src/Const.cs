/*
 * Holds the numeric constants and lookup data shared by the calculation code: fixed physical and
 * reliability coefficients, stepwise coefficient functions for wind speed and span length, and a
 * current table and a temperature-coefficient table read from embedded XML resources. The nested
 * CurrentPue7 class loads each table on the first call of its getter and keeps it in a static
 * property for every later call. Several values appear twice in different forms: the Cx
 * coefficients exist both as nested readonly fields and as assignable static fields, and the
 * stepwise coefficients exist both as methods and as arrays.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using SYVIRO.Calculate.Enums;

namespace SYVIRO.Calculate
{
    internal static class Const
    {
        #region Default

        /// <summary>
        /// Tolerance for treating a float as zero; InternalCalculateAPI.CalculateBarrier uses it to
        /// tell whether its search value has moved off zero.
        /// </summary>
        internal const float realError = 0.0001f;
        internal const float g = 9.81f; //ускорение свободного падения
        public const float gamRo = 0.9f; // коэффициент надежности по нагрузке
        internal const float ERadiation = 0.6f; //степень черноты поверхности
        internal const float EConsumption = 0.6f; //коэффициент поглощения
        /// <summary>
        /// A five-digit float approximation, not Math.PI, so results built on it differ slightly
        /// from double-precision calculations.
        /// </summary>
        internal const float Pi = 3.14159f;
        internal const float AirTempCalc = 25; //расчетная температура воздуха
        internal const float AirTempSourceCalc = 40; 
        internal const string BiggerMaxText = "> max";
        #endregion Default

        #region Koeffitiens
        //Функции рассчета коэфициентов
        internal static float GetKw(float speedWind)
        {
            // Each bound is inclusive and checked from the lowest up: 20 gives 1, 22 gives 0.85,
            // 30 gives 0.75, and anything above 30 gives 0.7. Zero and negative speeds fall in the
            // first band.
            if (speedWind <= 20) return 1f;
            if (speedWind <= 25) return 0.85f;
            if (speedWind <= 30) return 0.75f;
            return 0.7f;
        }
        internal static float GetW(float lengthSpan)
        {
            // Same inclusive-bound pattern over span length: 50 gives 1.2, 120 gives 1.05, and
            // anything above 150 gives 1. Zero or negative lengths fall in the first band.
            if (lengthSpan <= 50) return 1.2f;
            if (lengthSpan <= 100) return 1.1f;
            if (lengthSpan <= 150) return 1.05f;
            return 1;
        }
        #endregion Koeffitiens

        #region Cx

        /// <summary>
        /// These values match Const.Cx1 and Const.Cx2 further down, but the two sets are separate
        /// fields, so changing one does not change the other.
        /// </summary>
        internal static class Cx
        {
            public static readonly float Cx1 = 1.2f; //Cx для диаметров проводов меньше 20 мм
            public static readonly float Cx2 = 1.1f; ////Cx для диаметров проводов 20 мм и более
        }

        #endregion

        #region CurrentPUE7
        /// <summary>
        /// Looks up a tabulated current by cross-section and wire type, and a coefficient by
        /// temperature. Both tables are read lazily from embedded resources and cached for the
        /// lifetime of the process.
        /// </summary>
        internal static class CurrentPue7
        {
            private static DataTable _currentTable { get; set; }
            private static DataTable _currentCoeffTable { get; set; }
            private static void GetTable()
            {
                // Takes the first manifest resource whose name contains the fragment, so resource
                // names must keep that fragment unique to one resource.
                var assembly = typeof(Const).GetTypeInfo().Assembly;
                var names = assembly.GetManifestResourceNames();
                using (Stream stream = assembly.GetManifestResourceStream(names.FirstOrDefault(x => x.Contains("pue7"))))
                {
                    // When no stream is returned, the field stays null, and the null check in the
                    // getter tries the load again on the next call.
                    if (stream != null)
                    {
                        // Columns are declared before ReadXml so the XML fills these named
                        // columns. Columns.Add(name) creates string columns, which is why the
                        // getters parse the cell text themselves.
                        _currentTable = new DataTable("currentTable");
                        _currentTable.Columns.Add("square");
                        _currentTable.Columns.Add("ac");
                        _currentTable.Columns.Add("m");
                        _currentTable.Columns.Add("a");
                        _currentTable.Columns.Add("o");
                        _currentTable.ReadXml(stream);
                    }
                }
            }

            /// <summary>
            /// Same loading pattern as GetTable, applied to the temperature-coefficient resource
            /// with the columns t and coeff.
            /// </summary>
            private static void GetCoeffTable()
            {
                var assembly = typeof(Const).GetTypeInfo().Assembly;
                var names = assembly.GetManifestResourceNames();
                using (Stream stream = assembly.GetManifestResourceStream(names.FirstOrDefault(x => x.Contains("coeffTemperature"))))
                {
                    if (stream != null)
                    {
                        _currentCoeffTable = new DataTable("currentCoeffTemperatureTable");
                        _currentCoeffTable.Columns.Add("t");
                        _currentCoeffTable.Columns.Add("coeff");
                        _currentCoeffTable.ReadXml(stream);
                    }
                }
            }

            internal static float? GetCurrent(string square, ETypeWire typeWire)
            {
                // The table is read only on the first call; later calls reuse the cached rows.
                if (_currentTable == null)
                    GetTable();

                string tp = "";
                // Maps the wire type to a column: AluminiumSteel and Steel share ac, Alluminium
                // uses a, Copper uses m, and every other value falls through to o.
                if (typeWire == ETypeWire.AluminiumSteel || typeWire == ETypeWire.Steel)
                    tp = "ac";
                else if (typeWire == ETypeWire.Alluminium)
                    tp = "a";
                else if (typeWire == ETypeWire.Copper)
                    tp = "m";
                else
                    tp = "o";

                foreach (DataRow row in _currentTable.Rows)
                {
                    // Square is compared as an exact string against the trimmed cell, so the
                    // caller must pass the same text form that the table uses; for example, "70"
                    // does not match "70.0".
                    if (row["square"].ToString().Trim() == square)
                    {
                        // The first row with a matching square decides the result. An empty or
                        // non-numeric cell returns null without looking at later rows. Parsing
                        // here uses the current culture.
                        string sqText = (row[tp]?.ToString() ?? "").Trim();
                        float sq = 0;
                        if (float.TryParse(sqText, out sq))
                        {
                            return sq;
                        }
                        return null;
                    }
                }
                // Null when no row has the requested square.
                return null;
            }

            public static float? GetCoeff(float temperature)
            {
                if (_currentCoeffTable == null)
                    GetCoeffTable();

                // Rows are scanned in table order, and the first row whose t is at or above the
                // requested temperature is used, so the table must be sorted ascending by t. With
                // rows 10, 20 and 30, a temperature of 15 picks row 20, and 35 matches no row and
                // returns null.
                foreach (DataRow row in _currentCoeffTable.Rows)
                {
                    // t is parsed with the current culture, and float.Parse throws on a cell that
                    // is not a number.
                    float temp = float.Parse(row["t"].ToString().Trim());
                    if (temperature <= temp)
                    {
                        // Commas become points and parsing uses the invariant culture, so the
                        // coefficient is read the same way whichever decimal separator the table
                        // holds.
                        string sqText = (row["coeff"]?.ToString() ?? "").Replace(',', '.').Trim();
                        float sq = 0;
                        if (float.TryParse(sqText, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out sq))
                        {
                            return sq;
                        }
                        return null;
                    }
                }
                return null;
            }
        }

        #endregion CurrentPUE7

        #region PT
            /// <summary>
            /// Twelve coefficients keyed by the integers 1 through 12; the largest value, 1.0, sits
            /// at keys 6 and 7.
            /// </summary>
            internal static System.Collections.Generic.Dictionary<int, float> KMounth = new System.Collections.Generic.Dictionary<int, float>
            {
                { 1, 0.68f }, { 2, 0.71f }, { 3, 0.88f }, { 4, 0.89f }, { 5, 0.99f }, { 6, 1.0f }, { 7, 1.0f }, { 8, 0.9f }, { 9, 0.81f }, { 10, 0.77f }, { 11, 0.69f }, { 12, 0.65f }
            };
        #endregion PT

        #region axesVI
        /// <summary>
        /// Same values as Cx.Cx1 and Cx.Cx2, but these are neither const nor readonly, so any code
        /// in the assembly can reassign them at run time.
        /// </summary>
        internal static float Cx1 = 1.20f;
        internal static float Cx2 = 1.10f;
        #endregion

        #region NormAtmPoverP

        /// <summary>
        /// InternalCalculateAPI.GetIMDD subtracts the air temperature from this value before
        /// multiplying by AlfaT.
        /// </summary>
        internal static float PTmdd = 70;
        #endregion

        internal static class Cm
        {
            internal const float Cal = 886; //Алюминий
            internal const float Cst = 437; //Сталь
        }

        internal static class E
        {
            internal const float Est = 20000f; //Модуль упругости стали, Мпа.
            internal const float Eal = 6300f; //Модуль упругости алюминия, Мпа
            internal const float Em = 13000f;//Модуль упругости меди, Мпа.
            internal const float Ealst = 8450f; //Модуль упругости сталеалюминевого провода, Мпа
        }       
        #region 

        public static float[] PTmd = new float[] { 90, 90, 80, 0, 0 };
        #endregion NormAtmPoverP

        #region Norming

        /// <summary>
        /// Table form of the GetKw bands, in ascending order of the first constructor argument; the
        /// last entry states a 35 bound where GetKw has no upper bound.
        /// </summary>
        internal static SYVIRO.Calculate.Models.AlfaC[] Alfa = new SYVIRO.Calculate.Models.AlfaC[]
        {
            new SYVIRO.Calculate.Models.AlfaC(20, 1.0f),
            new SYVIRO.Calculate.Models.AlfaC(25, 0.85f),
            new SYVIRO.Calculate.Models.AlfaC(30, 0.75f),
            new SYVIRO.Calculate.Models.AlfaC(35, 0.7f),
        };

        /// <summary>
        /// Table form of the GetW bands, in ascending order of the first argument; it ends at 200,
        /// where GetW has no upper bound.
        /// </summary>
        internal static SYVIRO.Calculate.Models.KprC[] Kpr = new SYVIRO.Calculate.Models.KprC[]
        {
            new SYVIRO.Calculate.Models.KprC(50, 1.2f),
            new SYVIRO.Calculate.Models.KprC(100, 1.1f),
            new SYVIRO.Calculate.Models.KprC(150, 1.05f),
            new SYVIRO.Calculate.Models.KprC(200, 1.0f),
        };

        #endregion Norming

        /// <summary>
        /// Both arrays hold seven entries, each in ascending order.
        /// </summary>
        internal static float[] RegIce = new float[] { 1, 1.5f, 2, 2.5f, 3, 3.5f, 4 };
        internal static float[] RegV = new float[] { 25, 29, 32, 36, 40, 45, 49 };

    }
}
