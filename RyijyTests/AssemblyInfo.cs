using Xunit;

// The forms share one UI thread's state under Mono, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
