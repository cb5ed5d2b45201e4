using Xunit;

// The program keeps its folders and its gateway in static fields: test classes run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
