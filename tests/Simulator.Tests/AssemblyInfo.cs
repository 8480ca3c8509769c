// The pipes and the frame buffer of a session are named after the process, so sessions run one
// at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
