using SYVIRO.Calculate.CalculatePart;
using SYVIRO.Calculate.Contract;
using SYVIRO.Calculate.Enums;
using System;

namespace SYVIRO.Calculate.CalculatePart.Overload
{
    class OverloadCalc : IOverloadCalc
    {
		#region Свойства

		/// <summary>
		/// Ссылка на API
		/// </summary>
		public MethodsAPI API { get; set; }
		#endregion

		#region Конструкторы
		public OverloadCalc(MethodsAPI api)
		{
			API = api;
		}
		#endregion
		/// <summary>
		/// Расчет коэффициента С
		/// </summary>
		private float coeff_C(IWire wire, float tWire)
		{
			if (wire.TypeWire == ETypeWire.AluminiumSteel)
			{
				float aluminiumC =
					API.Coeffs.Cud(ETypeWire.Aluminum) *
					(1.0f + API.Coeffs.Bc(ETypeWire.Aluminum) * tWire);
				float steelC =
					API.Coeffs.Cud(ETypeWire.Steel) *
					(1.0f + API.Coeffs.Bc(ETypeWire.Steel) * tWire);
				return aluminiumC * wire.SpecificMassAluminium / 1000 + steelC * wire.SpecificMassSteel / 1000;
			}
			return API.Coeffs.Cud(wire.TypeWire) * (1.0f + API.Coeffs.Bc(wire.TypeWire) * tWire);
		}

		/// <summary>
		/// Тепловой баланс провода
		/// </summary>
		/// <param name="tWire">температура провода</param>
		/// <param name="wire">провод</param>
		private float equat(float tWire, IWire wire,
			float b, float F, float rc, float kkIR,
			IConditionPoints condition = null)
		{

			float alfa = API.Alfas.AlfaT(tWire, condition.AirTemperature, condition.WindSpeed, condition.WindDirection, wire.DiameterWire, wire.DiameterWireEquivalent);
			// Temperature rate: resistive heat scaled from 20 °C, plus rc, minus convective loss,
			// over coefficient C.
			return (kkIR * (1.0f + b * (tWire - 20.0f)) + rc - alfa * F * (tWire - condition.AirTemperature)) / coeff_C(wire, tWire);
		}

		/// <summary>
		/// Расчитать температуру провода
		/// </summary>
		/// <param name="span"> пролет </param>
		/// <param name="current"> ток в проводе </param>
		/// <param name="timeWire"> время протекания тока в проводе, сек </param>
		/// <param name="condition"> погодные условия, если отказаться от наблюдаемых </param>
		/// <param name="initTWire">Начальная температура провода</param>
		public float СalculateTemperature(ISpan span, float current, float timeWire,
			IConditionPoints condition = null, float? initTWire = null)
		{
			if (condition == null)
			{
				condition = span.Condition;
			}

			float TairCalc = condition.AirTemperature; // temperature start (equals air temperature)
			if (initTWire != null)
			{
				TairCalc = (float)initTWire;
			}
			float step;
			float timeInProccess;
			float kc1at = API.Coeffs.Kp(span.Wire);
			float kaird = API.Coeffs.Km(span.Wire);
			float roo120 = (span.Wire.Resistivity20) / 1000;
			float kkIR = kaird * kc1at * current * current * roo120; //  розрахунок  IR*кно*кнаа*Р120/S
			float highest_altitude = span.Altitude1 > span.Altitude2 ? span.Altitude1 : span.Altitude2;
			float rc = API.WeatherCriterions.Rc(highest_altitude, span.Wire.DiameterWire, span.GeographicLatitude,
				 span.OrientationSpan, condition.TypeAirPolution, condition.DateCreate.Month);  //  розрахунок тепловтрат
			float F = Const.Pi * span.Wire.DiameterWireEquivalent / 100; // периметр по окружности
																	   // расчет установившейся температуры
			for (timeInProccess = 0, step = 1.0f; timeInProccess < timeWire;)
			{
				float dt; // step temperature
				dt = step;
				// Clip the last step so simulated time ends exactly at timeWire. With timeWire <=
				// 0 the loop is skipped and the start temperature is returned.
				if (timeInProccess + dt > timeWire)
				{
					dt = (timeWire - timeInProccess);
				}
				timeInProccess += dt;
				float br = span.Wire.Br(TairCalc);
				// Midpoint step: the slope at the current temperature predicts the value half a
				// step ahead, and the slope there advances the full step. Br is taken once per
				// step.
				TairCalc = TairCalc +
					(dt * this.equat(TairCalc + dt / 2 *
					this.equat(TairCalc, span.Wire, br, F, rc, kkIR, condition),
					span.Wire, br, F, rc, kkIR, condition));

				// Step grows to 10 s after 200 s and 100 s after 2000 s, applied from the next
				// iteration.
				if (timeInProccess > 2000)
				{
					step = 100;
				}
				else if (timeInProccess > 200)
				{
					step = 10;
				}
			}

			return TairCalc;
		}

		/// <summary>
		/// Рассчитать ток, при котором провод разогреется до заданной температуры
		/// </summary>
		/// <param name="span"> пролет </param>
		/// <param name="tempWire"> температура провода </param>
		/// <param name="timeWire"> время протекания тока в проводе, сек </param>
		/// <param name="condition"> погодные условия, если отказаться от наблюдаемых </param>
		public float СalculateCurrent(ISpan span, float tempWire, float timeWire, IConditionPoints condition = null, float? initTWire = null)
		{
			if (condition == null)
			{
				condition = span.Condition;
			}

			float I = 0;
			// No heating is needed when the target is not above air temperature or is below the
			// starting wire temperature.
			if (tempWire <= condition.AirTemperature || (initTWire != null && tempWire < initTWire))
			{
				return 0;
			}

			if (initTWire != null && initTWire > condition.AirTemperature)
			{
				I = API.Currents.CalculateCurrentBase(span, (float)initTWire, null, null, condition);
			}
			float dI = 100.0f;
			I += dI;
			float tmp;
			float tested;
			do
			{
				tested = I;
				tmp = this.СalculateTemperature(span, tested, timeWire, condition, initTWire);

				// On overshoot, undo the last increment, halve it and retry. Otherwise keep
				// climbing by the same increment.
				if (tmp > tempWire)
				{
					I -= dI;
					dI /= 2;
					I += dI;
				}
				else
				{
					I += dI;
				}

			// температура может перескочить через заданную между соседними токами (шаг 100 с после 2000 с):
			// когда шаг уже не меняет ток, ближе не подойти
			} while (Math.Abs(tmp - tempWire) > 0.01 && I + dI != I);

			return tested;
		}
	}
}
