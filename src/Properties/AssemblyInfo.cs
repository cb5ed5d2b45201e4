using System.Runtime.CompilerServices;

// piEnvironment and the other internal classes are tested from Gateway.Tests.
[assembly: InternalsVisibleTo("Gateway.Tests")]
