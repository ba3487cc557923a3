using Xunit;

// The engine stand-in keeps its world in static fields: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
