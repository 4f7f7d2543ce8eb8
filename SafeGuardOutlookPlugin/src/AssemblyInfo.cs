// The tests (tests/OutlookPlugin) reach the add-in's internal classes.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
