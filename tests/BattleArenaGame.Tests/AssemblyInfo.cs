// The tests share one process, and MonoGame allows one game window at a time: run them one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
