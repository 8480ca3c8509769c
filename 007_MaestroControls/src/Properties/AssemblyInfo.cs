using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("MaestroSimulatorFrontend")]
[assembly: InternalsVisibleTo("Simulator.Tests")]
