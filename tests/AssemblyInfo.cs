using Xunit;

// The stand-in scanner listens on fixed ports (WS-Discovery 3702, LEDM 8080): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
