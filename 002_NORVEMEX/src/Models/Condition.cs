using SYVIRO.Calculate.Contract;
using SYVIRO.Calculate.Enums;
using System;
using System.Collections.Generic;
using GlobalLibrary;

namespace SYVIRO.Calculate.Models
{ 
    public class Condition : IConditionPoints, ICondition
    {
        /// <summary>
        /// Температура окружающего воздуха (град. С)
        /// </summary>
        public float AirTemperature { get; set; }
        /// <summary>
        /// Удельный вес обледенения на проводах (Н . 10−3/(м . мм·2))
        /// </summary>
        public float SpecificWeightIce { get; set; }
        /// <summary>
        /// Ток в линии (А)
        /// </summary>
        public float TheCurent { get; set; }
        /// <summary>
        /// Толщина стенки гололёда (мм)
        /// </summary>
        public float WallIce { get; set; }
        /// <summary>
        /// Направление ветра относительно нормали к оси ВЛ (град . )	
        /// </summary>
        public float WindDirection { get; set; }
        /// <summary>
        /// Скорость ветра (м/с)
        /// </summary>
        public float WindSpeed { get; set; }
        /// <summary>
        /// Температура провода  (град. С)
        /// </summary>
        public float WireTemperature { get; set; }
        /// <summary>
        ///  Удельное напряжение в проводе при этом состоянии - формула 9.14 и 9.15
        /// </summary>
        public float Sigm0 { get; set; }
        /// <summary>
        /// Тип атмосферы - Формула 2.23 - 2.25
        /// </summary>
        public ETypeAir TypeAirPolution { get; set; }
        /// <summary>
        /// Дата установки условия 
        /// </summary>
        public DateTime DateCreate { get; set; }
        /// <summary>
        /// Локальный перегрев (град. C)
        /// </summary>
        public float? LocalOverheating { get; set; }
        /// <summary>
        /// Точки на линии привязки
        /// </summary>
        public ICollection<IPointMeasuring> PointsBuildingSpan { get; set; }

        /// <summary>
        /// Reference condition: no wind, ice or current, sunny air, wind at 90 degrees to the line
        /// normal, and a fixed summer date. Only the air temperature depends on the norming.
        /// </summary>
        public static Condition WorstConditions(EDistanceTemperatureNorming tempNorming = EDistanceTemperatureNorming.Tmax, float? tempNormingValue = null)
        {
            Condition cond = new Condition()
            {
                WindDirection = 90f,
                WindSpeed = 0,
                TypeAirPolution = ETypeAir.Sunny,
                DateCreate = new DateTime(2000, 6, 1),
                SpecificWeightIce = 0,
                WallIce = 0,
                TheCurent = 0,
                LocalOverheating = null
            };
            // Norming values 0 to 2 default to 40 °C and Tspec defaults to 15 °C; a given value
            // always wins. Example: Tspec with null gives 15, Tspec with 25 gives 25. Any other
            // norming throws.
            if ((int)tempNorming >= 0 && (int)tempNorming <= 2)
                cond.AirTemperature = tempNormingValue.GetValueOrDefault(40);
            else if (tempNorming == EDistanceTemperatureNorming.Tspec)
                cond.AirTemperature = tempNormingValue.GetValueOrDefault(15);
            else
                throw new Exception($"[WorstConditions] Значение не поддерживается: {tempNorming.GetDescription()}");
            return cond;
        }
    }
}
