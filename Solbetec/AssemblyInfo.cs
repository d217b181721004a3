using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("CWGConfigurator")]
[assembly: InternalsVisibleTo("LDRConfigurator")]
