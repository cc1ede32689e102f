using Xunit;

// The tests share the configuration files beside them and the library's static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
