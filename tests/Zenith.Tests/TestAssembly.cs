// The stand-in host (device root, main looper, activity stack, Bluetooth radio) is one per
// process, as on a phone: test classes run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
