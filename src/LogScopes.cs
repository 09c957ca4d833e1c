using System;
using Oblatix.ManicTime.Client.Win.Logging;

/// <summary>
/// Names under which the program opens timing scopes of its log; each forwards to Logger.
/// </summary>
internal static class ActivityScope
{
    public static IDisposable Start(string name, object data) => Logger.Measure(name);

    public static IDisposable Begin(string name, object data) => Logger.Measure(name);
}

internal static class TimeLogger
{
    public static IDisposable Create(string name) => Logger.Measure(name);
}

internal static class MainLogger
{
    public static IDisposable StartOperation(string name) => Logger.Measure(name);
}

internal static class JobReporter
{
    public static IDisposable StartPhase(string name) => Logger.Measure(name);
}

internal static class MigrationLogWriter
{
    public static void Write(string format, object argument) => Logger.Write(string.Format(format, argument));
}
