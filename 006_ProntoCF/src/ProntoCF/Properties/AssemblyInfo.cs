using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("ProntoScriptDebugger")]
[assembly: InternalsVisibleTo("Simulator.Tests")]
[assembly: InternalsVisibleTo("Editor.Tests")]
