using Xunit;

// The engine stand-in is one static world (EngineHost): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
