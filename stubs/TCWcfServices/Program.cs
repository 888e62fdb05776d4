// Stand-in for the TimeCheck server (TCWcfServices.svc), not the real one.
// Start: dotnet run --project stubs/TCWcfServices -- --urls http://127.0.0.1:5080 [--seed <path>] [--outbox <dir>]
TCWcfServices.TimeCheckServer.Create(args).Run();
