// Runs the stand-in servers (see ReplacementServer.cs) until killed, until stdin closes, or for a
// given time:  ReplacementServer [port] [secret] [forever|stdin|SECONDS]
// Defaults: REPLACEMENT_PORT, REPLACEMENT_PUSH_SECRET, REPLACEMENT_WAIT (else forever).
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace Telralia.Replacement
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string Arg(int i, string variable) => args.Length > i ? args[i] : Environment.GetEnvironmentVariable(variable);
            if (!int.TryParse(Arg(0, "REPLACEMENT_PORT"), out var port) || string.IsNullOrEmpty(Arg(1, "REPLACEMENT_PUSH_SECRET")))
            {
                Console.Error.WriteLine("usage: ReplacementServer PORT SECRET [forever|stdin|SECONDS]  (or REPLACEMENT_PORT, REPLACEMENT_PUSH_SECRET, REPLACEMENT_WAIT)");
                return 2;
            }
            var wait = Arg(2, "REPLACEMENT_WAIT") ?? "forever";

            var server = new ReplacementServer();
            server.Start(port, Arg(1, "REPLACEMENT_PUSH_SECRET"));
            Console.WriteLine($"ReplacementServer listening on {server.BaseAddress} (wait: {wait})");

            var done = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
            using var term = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; done.Set(); });
            if (wait == "stdin")
                Task.Run(() => { while (Console.In.ReadLine() != null) { } done.Set(); });
            else if (int.TryParse(wait, out var seconds))
                Task.Delay(TimeSpan.FromSeconds(seconds)).ContinueWith(_ => done.Set());
            done.Wait();

            server.Stop();
            Console.WriteLine($"ReplacementServer stopped after {server.Arrivals.Length} arrivals");
            return 0;
        }
    }
}
