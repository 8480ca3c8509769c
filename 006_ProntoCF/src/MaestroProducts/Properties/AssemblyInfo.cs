using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("MaestroControls")]
[assembly: InternalsVisibleTo("MaestroSimulatorFrontend")]
[assembly: InternalsVisibleTo("Simulator.Tests")]
