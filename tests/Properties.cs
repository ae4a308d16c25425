using Xunit;

// GARSATEC keeps its channels, registers and run state in statics, as one HMI process does.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
