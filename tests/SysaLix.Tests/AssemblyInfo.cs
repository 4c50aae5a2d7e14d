using Xunit;

// The tests load plug-ins and make forms and bitmaps; Mono's assembly loader, WinForms and
// libgdiplus are run from one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
