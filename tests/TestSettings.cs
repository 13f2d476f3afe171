using Xunit;

// The parts keep process-wide state (the reflection scan, the branding, settings): test classes run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
