/*
 * Holds one row of current values, one per temperature step from -20 to 40 in steps of 5, for a
 * single time value and name, and writes such a row back into a terminal's current loads. The
 * constructors build the row from a list of CurrentLoad records, either leaving missing
 * temperatures null or filling them with a default. GetTemperatures turns the thirteen properties
 * into a temperature-keyed map. The static Update walks that map to add, change or remove the
 * matching CurrentLoad records on the terminal or through the db context.
 */
using SYVIRO.Models.Enums;
using GlobalLibrary;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYVIRO.Models.BussinessModels
{
    public class DTN
    {
        public DTN()
        {
        }
        /// <summary>
        /// Maps each load in the list onto the property for its temperature. Loads with a
        /// temperature outside the thirteen handled steps are ignored, and when two loads share a
        /// temperature the later one wins because it overwrites the earlier. Temperatures with no
        /// load stay null, and GetTemperatures passes that null on.
        /// </summary>
        public DTN(
            IEnumerable<CurrentLoad> list,
            ETimeTerminal time,
            string name)
        {
            Name = name;
            // Time keeps the display text from EnumHelper while TimeId keeps the numeric enum
            // value; Update casts TimeId back, so TimeId is the field that must stay in step with
            // ETimeTerminal.
            Time = EnumHelper.GetDescription(time);
            TimeId = (int)time;
            foreach (var o in list)
            {
                if (o.Temperature == ETemperatureTerminal.TempM20)
                {
                    TempM20 = o.Current;
                    continue;
                }
                if (o.Temperature == ETemperatureTerminal.TempM15)
                {
                    TempM15 = o.Current;
                    continue;
                }
                if (o.Temperature == ETemperatureTerminal.TempM10)
                {
                    TempM10 = o.Current;
                    continue;
                }
                if (o.Temperature == ETemperatureTerminal.TempM5)
                {
                    TempM5 = o.Current;
                    continue;
                }
                if (o.Temperature == ETemperatureTerminal.Temp0)
                {
                    Temp0 = o.Current;
                    continue;
                }
                if (o.Temperature == ETemperatureTerminal.Temp5)
                {
                    Temp5 = o.Current;
                    continue;
                }
                if (o.Temperature == ETemperatureTerminal.Temp10)
                {
                    Temp10 = o.Current;
                    continue;
                }
                if (o.Temperature == ETemperatureTerminal.Temp15)
                {
                    Temp15 = o.Current;
                    continue;
                }
                if (o.Temperature == ETemperatureTerminal.Temp20)
                {
                    Temp20 = o.Current;
                    continue;
                }
                if (o.Temperature == ETemperatureTerminal.Temp25)
                {
                    Temp25 = o.Current;
                    continue;
                }
                if (o.Temperature == ETemperatureTerminal.Temp30)
                {
                    Temp30 = o.Current;
                    continue;
                }
                if (o.Temperature == ETemperatureTerminal.Temp35)
                {
                    Temp35 = o.Current;
                    continue;
                }
                if (o.Temperature == ETemperatureTerminal.Temp40)
                {
                    Temp40 = o.Current;
                    continue;
                }
            }
        }
        /// <summary>
        /// Same mapping as the other list constructor, but afterwards any temperature still null is
        /// set to defaultValue, so every property holds a value. The parameter order, with name
        /// before time, differs from the other overload and tells them apart. Example: a list with
        /// only a -20 load of 150 and defaultValue 0 gives TempM20 = 150 and the other twelve
        /// properties 0.
        /// </summary>
        public DTN(
            IEnumerable<CurrentLoad> list,
            string name,
            ETimeTerminal time,
            float defaultValue)
        {
            Name = name;
            Time = EnumHelper.GetDescription(time);
            TimeId = (int)time;
            foreach (var o in list)
            {
                if (o.Temperature == ETemperatureTerminal.TempM20)
                {
                    TempM20 = o.Current;
                    continue;
                }
                if (o.Temperature == ETemperatureTerminal.TempM15)
                {
                    TempM15 = o.Current;
                    continue;
                }
                if (o.Temperature == ETemperatureTerminal.TempM10)
                {
                    TempM10 = o.Current;
                    continue;
                }
                if (o.Temperature == ETemperatureTerminal.TempM5)
                {
                    TempM5 = o.Current;
                    continue;
                }
                if (o.Temperature == ETemperatureTerminal.Temp0)
                {
                    Temp0 = o.Current;
                    continue;
                }
                if (o.Temperature == ETemperatureTerminal.Temp5)
                {
                    Temp5 = o.Current;
                    continue;
                }
                if (o.Temperature == ETemperatureTerminal.Temp10)
                {
                    Temp10 = o.Current;
                    continue;
                }
                if (o.Temperature == ETemperatureTerminal.Temp15)
                {
                    Temp15 = o.Current;
                    continue;
                }
                if (o.Temperature == ETemperatureTerminal.Temp20)
                {
                    Temp20 = o.Current;
                    continue;
                }
                if (o.Temperature == ETemperatureTerminal.Temp25)
                {
                    Temp25 = o.Current;
                    continue;
                }
                if (o.Temperature == ETemperatureTerminal.Temp30)
                {
                    Temp30 = o.Current;
                    continue;
                }
                if (o.Temperature == ETemperatureTerminal.Temp35)
                {
                    Temp35 = o.Current;
                    continue;
                }
                if (o.Temperature == ETemperatureTerminal.Temp40)
                {
                    Temp40 = o.Current;
                    continue;
                }
            }
            // Filling runs after the loop, so a value taken from the list is never replaced by the
            // default.
            if (TempM20 == null)
                TempM20 = defaultValue;
            if (TempM15 == null)
                TempM15 = defaultValue;
            if (TempM10 == null)
                TempM10 = defaultValue;
            if (TempM5 == null)
                TempM5 = defaultValue;
            if (Temp0 == null)
                Temp0 = defaultValue;
            if (Temp5 == null)
                Temp5 = defaultValue;

            if (Temp10 == null)
                Temp10 = defaultValue;

            if (Temp15 == null)
                Temp15 = defaultValue;

            if (Temp20 == null)
                Temp20 = defaultValue;

            if (Temp25 == null)
                Temp25 = defaultValue;

            if (Temp30 == null)
                Temp30 = defaultValue;

            if (Temp35 == null)
                Temp35 = defaultValue;

            if (Temp40 == null)
                Temp40 = defaultValue;
        }
        public string Name { get; set; }
        public string Time { get; set; }
        public int TimeId { get; set; }
        /// <summary>
        /// Nullable so that a missing reading can be told apart from a reading of zero.
        /// </summary>
        public float? TempM20 { get; set; }
        public float? TempM15 { get; set; }
        public float? TempM10 { get; set; }
        public float? TempM5 { get; set; }
        public float? Temp0 { get; set; }
        public float? Temp5 { get; set; }
        public float? Temp10 { get; set; }
        public float? Temp15 { get; set; }
        public float? Temp20 { get; set; }
        public float? Temp25 { get; set; }
        public float? Temp30 { get; set; }
        public float? Temp35 { get; set; }
        public float? Temp40 { get; set; }

        /// <summary>
        /// Builds a new dictionary on each call with all thirteen temperature steps as integer
        /// keys, null values included. Update casts these keys straight to ETemperatureTerminal, so
        /// each key must equal the numeric value of its enum member.
        /// </summary>
        public IDictionary<int, float?> GetTemperatures()
        {
            return new Dictionary<int, float?>() {
                {-20,TempM20 },
                {-15,TempM15 },
                {-10,TempM10 },
                {-5,TempM5 },
                {0,Temp0 },
                {5, Temp5 },
                {10, Temp10 },
                {15, Temp15 },
                {20, Temp20 },
                {25, Temp25 },
                {30, Temp30 },
                {35, Temp35 },
                {40, Temp40 }
            };
        }
        /// <summary>
        /// Merges the row's currents into terminal for the given current type, matching existing
        /// records by temperature, time and type. When db is supplied, additions and removals go
        /// through its CurrentsLoad set; otherwise they are applied to terminal.CurrentLoads
        /// directly. A changed value on an existing record is written to the record object itself
        /// in both cases, and the same terminal instance is returned.
        /// </summary>
        public static TerminalEquipment Update<TEntity>(
            TerminalEquipment terminal,
            ETypeTerminalCurrent type,
            DTN order,
            MVLContext db = null)
            where TEntity : Base.IIdEntity<Guid>, SYVIRO.Models.Base.ICurrentLoad, new()
        {
            var time = (ETimeTerminal)order.TimeId;
            foreach (var t in order.GetTemperatures())
            {
                var temperatur = (ETemperatureTerminal)t.Key;
                // Takes the first existing record for this temperature, time and type, or null
                // when there is none.
                var currentOld = terminal.CurrentLoads.FirstOrDefault(x =>
                    x.Temperature == temperatur &&
                    x.Time == time &&
                    x.Type == type
                );
                // A null value leaves any existing record untouched, so a row built by the first
                // list constructor only changes the temperatures it actually had.
                if (t.Value != null)
                {
                    // A value equal to terminal.A is not kept as its own record: an existing
                    // record for it is removed, and with no existing record the temperature is
                    // skipped. Example: with A = 300, a value of 300 at -20 deletes the old -20
                    // record or adds nothing.
                    if (t.Value.Value == terminal.A && currentOld.IsNotNull())
                    {
                        if (db != null) db.CurrentsLoad.Remove(currentOld); else terminal.CurrentLoads.Remove(currentOld);
                    }
                    else if (t.Value.Value == terminal.A)
                        continue;
                    if (currentOld.IsNull())
                    {
                        // A new record gets a fresh Guid and is linked to the terminal through
                        // TerminalEquipmentId.
                        CurrentLoad currentNew = new CurrentLoad()
                        {
                            Id = Guid.NewGuid(),
                            Temperature = temperatur,
                            Time = time,
                            Type = type,
                            TerminalEquipmentId = terminal.Id,
                            Current = t.Value.Value
                        };
                        if (db != null) db.CurrentsLoad.Add(currentNew); else terminal.CurrentLoads.Add(currentNew);
                    }
                    else
                    {
                        // An existing record is changed in place rather than replaced, so it keeps
                        // its Id.
                        currentOld.Current = t.Value.Value;
                    }
                }
            }
            return terminal;
        }
    }


}
