using System.Reflection;

[assembly: AssemblyDescription("Refactor_SetCssClass")]
[assembly: AssemblyTitle("Refactor_SetCssClass")]
[assembly: AssemblyTrademark("Refactor_SetCssClass")]
[assembly: AssemblyVersion("9.3.3.0")]
