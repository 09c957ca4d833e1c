/*
 * This is the console entry point. It installs an assembly resolver, turns Ctrl+C into
 * cancellation of the token passed to ApplicationConfigurator.StartApp, and blocks until that
 * start returns an exit code. A normal run returns the code at once. After a cancel, it sets the
 * runtime backend from the process stopwatch, prints a formatted message with the code and waits
 * for a key.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Oblatix.ManicTime.Shared;
using ManicTime.Client.Win.Migrator.Infrastructure;

class Program
{
    private static readonly System.Diagnostics.Stopwatch _stopwatch = System.Diagnostics.Stopwatch.StartNew();
    private static bool _cancelled = false;

    static int Main(string[] args)
    {
        var cts = new CancellationTokenSource();

        // This must be attached before StartApp runs, so that failed assembly loads during startup
        // reach the handler.
        AppDomain.CurrentDomain.AssemblyResolve += DynamicallyLoadManicTime;

        Console.CancelKeyPress += (s, e) =>
        {
            // Setting e.Cancel keeps the process from being killed, so StartApp can observe the
            // token and return. The flag records that the stop came from the user.
            e.Cancel = true;
            _cancelled = true;
            cts.Cancel();
        };

        // .Result blocks the main thread, and a faulted task surfaces here as an
        // AggregateException.
        var exitCode = ApplicationConfigurator.StartApp(args, cts.Token).Result;

        if (!_cancelled)
            return exitCode;

        LocalClientInformation.SetRuntimeBackend(() => _stopwatch.Elapsed);

        Console.WriteLine(string.Format(StringTable.Get(19221), exitCode));
        Console.ReadKey();

        return exitCode;
    }

    /// <summary>
    ///     ManicTimeClientMigrator.exe pulls in System.Data.SqlServerCe.dll which
    ///     we now redistribute with ManicTime.
    /// </summary>
    private static Assembly DynamicallyLoadManicTime(object sender, ResolveEventArgs args)
    {
        try
        {

            // Only this prefix is handled. Returning null for any other name lets the runtime
            // report the failure as usual.
            if (args.Name.StartsWith("System.Data.SqlServerCe"))
            {
                return LoadDataAssembly();
            }

            return null;
        }
        catch (Exception e)
        {
            // Any exception, including the one LoadDataAssembly throws for a missing file, is
            // written to stderr and turned into null instead of escaping the handler.
            Console.Error.WriteLine(
                $"DynamicallyLoadManicTime failed. Your ManicTime installation may be corrupted. " +
                $"Args.Name: {args.Name}, " +
                $"args.RequestingAssembly.FullName: {args.RequestingAssembly?.FullName}.\n" +
                $"{e}."
            );
            return null;
        }
    }

    private static Assembly LoadDataAssembly()
    {
        string directory = Path.Combine(StringTable.Get(19188), StringTable.Get(19180));
        string assemblyName = StringTable.Get(19173);
        var file = new FileInfo(Path.Combine(directory, string.Format(StringTable.Get(19083), assemblyName)));

        // The exception message is the full path that was probed.
        if (!file.Exists)
            throw new Exception(file.FullName);

        return Assembly.LoadFrom(file.FullName);
    }
}
