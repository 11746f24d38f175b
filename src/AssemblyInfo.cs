using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("BrivaRel.Tests")]
