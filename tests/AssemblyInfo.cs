using Xunit;

// The engine stand-in, the tweens and the SDK keep static state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
