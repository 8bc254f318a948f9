using Xunit;

// The tests start servers, engines and stand-in devices of one process: they run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
