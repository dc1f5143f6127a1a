using Xunit;

// The app, its AppBase singleton, the Android device and the login-address setting are one per
// process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
