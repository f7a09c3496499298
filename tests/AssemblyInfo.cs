using Xunit;

// The game keeps static state (singletons, signals): run the tests one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
