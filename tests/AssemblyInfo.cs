// Windows Forms under Mono keeps one X connection; the tests run one at a time on it.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
