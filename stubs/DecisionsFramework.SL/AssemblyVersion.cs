// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): its version. CreateModule's
// SilverlightComponentsParser matches the component marker by its full assembly-qualified name, which names
// DecisionsFramework.SL, Version=1.0.0.0.
[assembly: System.Reflection.AssemblyVersion("1.0.0.0")]
