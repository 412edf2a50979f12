using Xunit;

// The links share TcpPortConfig and the machine's two cores; they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
