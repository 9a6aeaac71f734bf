global using Xunit;

// One site, one database: the tests run one at a time, as people taking turns would.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
