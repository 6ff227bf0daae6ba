/*
 * Converts Kelvin, Celsius and bar readings into the user's metric or imperial units using
 * UnitsNet, and rounds them for gauge display. The unit system lives in the shared session's user
 * settings. The Type setter writes it there and refreshes the TemperatureType and PressureType
 * labels, which the constructor also sets. Conversions read Type on every call, so they follow a
 * change immediately.
 */
using Branelia.DiagnosticTool.Desktop.DataAccess;
using Branelia.DiagnosticTool.Desktop.DataAccess.Enums;
using System;
using UnitsNet;

namespace Branelia.DiagnosticTool.Desktop.Services
{
  public class UnitService
  {
    private const string TemperatureTypeCelsius = "°C";
    private const string TemperatureTypeFahrenheit = "°F";
    private const string PressureTypeBar = "BAR";
    private const string PressureTypePoundsForcePerSquareInch = "PSI";

    private readonly SessionData sessionData;

    public UnitService(SessionData sessionData)
    {
      this.sessionData = sessionData;

      // The constructor reads sessionData.User.Settings, so the session must already hold a user
      // with settings.
      SetUnitsType();
    }

    public UnitType Type
    {
      get => sessionData.User.Settings.UnitType;
      set
      {
        // The labels are refreshed only when the value actually changes.
        if (sessionData.User.Settings.UnitType != value)
        {
          sessionData.User.Settings.UnitType = value;

          SetUnitsType();
        }
      }
    }
    public string TemperatureType { get; set; }
    public double ConvertTemperatureFromKelvin(double kelvin)
    {
      var temperature = Temperature.FromKelvins(kelvin);

      return Type == UnitType.Metric ? temperature.DegreesCelsius : temperature.DegreesFahrenheit;
    }
    public int ConvertTemperatureFromKelvinForGauge(double kelvin)
    {
      // Rounds to the nearest multiple of 5 in the display unit. For example, 300 K gives 26.85
      // °C; 26.85 / 5 = 5.37, which rounds to 5, giving 25.
      return 5 * (int)Math.Round(ConvertTemperatureFromKelvin(kelvin) / 5);
    }

    public double ConvertTemperatureFromDegreesCelsius(double celsius)
    {
      var temperature = Temperature.FromDegreesCelsius(celsius);

      return Type == UnitType.Metric ? temperature.DegreesCelsius : temperature.DegreesFahrenheit;
    }
    public int ConvertTemperatureFromDegreesCelsiusForGauge(double celsius)
    {
      return 5 * (int)Math.Round(ConvertTemperatureFromDegreesCelsius(celsius) / 5);
    }

    public string PressureType { get; set;}
    public double ConvertPressureFromBar(double bar)
    {
      var pressure = Pressure.FromBars(bar);

      return Type == UnitType.Metric ? pressure.Bars : pressure.PoundsForcePerSquareInch;
    }

    public int ConvertPressureFromBarForGauge(double bar)
    {
      if (Type == UnitType.Imperial)
      {
        // Imperial gauges snap to steps of 500 PSI. For example, 100 bar is about 1450.4 PSI;
        // 1450.4 / 500 = 2.9, which rounds to 3, giving 1500. Metric gauges round to the nearest
        // whole bar.
        return 500 * (int)Math.Round(ConvertPressureFromBar(bar) / 500);
      }
      else
      {
        return (int)Math.Round(ConvertPressureFromBar(bar));
      }
    }

    /// <summary>
    /// For a UnitType that is neither Metric nor Imperial, both labels keep their previous values,
    /// which are null right after construction.
    /// </summary>
    private void SetUnitsType()
    {
        if (sessionData.User.Settings.UnitType == UnitType.Metric)
        {
            TemperatureType = TemperatureTypeCelsius;
            PressureType = PressureTypeBar;
        }
        else if (sessionData.User.Settings.UnitType == UnitType.Imperial)
        {
            TemperatureType = TemperatureTypeFahrenheit;
            PressureType = PressureTypePoundsForcePerSquareInch;
        }
    }
  }
}
