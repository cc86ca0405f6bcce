using SYVIRO.Calculate.Enums;
using System;

namespace SYVIRO.Calculate.Contract
{
    public interface IRelief
    {
        /// <summary>
        /// PointMeasuring equals Point, so the two cannot be told apart once stored.
        /// </summary>
        ETypeRelief Type { get; set; }
        float Distance { get; set; }    // Расстояние от опоры 1 (м)
        float Height { get; set; }    // Абсолютная высота от уровня моря, либо замеренная высота относительно уровня земли, на которой стоит опора 1 (м)
    }
}
