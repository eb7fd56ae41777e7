using Xunit;

// The stand-ins keep engine, Steam and PlayFab state in statics, as the real services are one per process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
