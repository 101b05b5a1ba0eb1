using Xunit;

// The engine stand-in keeps one scene tree, input state and window focus per process, as the engine
// does, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
