using Xunit;

// The app, the stand-in device and the IoC container are process-wide, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
