/*
 * Creates the telemetry object once, on the first GetTelemetry, from CreateTelemetry if set, else
 * LANVANIATelemetry; setting the delegate later has no effect.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace SafeGuard.OutlookPlugin.Telemetry
{
  class TelemetryFactory
  {
    public static CreateTelemetryDelegate CreateTelemetry { private get; set; }

    private static readonly Lazy<ITelemetry> TelemetryObject = new Lazy<ITelemetry>(() =>
    {
      if (CreateTelemetry == null)
        return new LANVANIATelemetry();

      return CreateTelemetry.Invoke();
    });

    public static ITelemetry GetTelemetry()
    {
      return TelemetryObject.Value;
    }
  }
}
