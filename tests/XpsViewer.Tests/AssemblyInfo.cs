using Xunit;

// The window stand-in is one process-wide state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
