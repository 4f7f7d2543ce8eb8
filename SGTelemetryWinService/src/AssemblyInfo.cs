// The tests (tests/SGTelemetry) reach the service's internal classes.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
