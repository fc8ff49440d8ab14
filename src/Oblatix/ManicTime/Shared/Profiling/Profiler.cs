using System.Diagnostics;

namespace Oblatix.ManicTime.Shared.Profiling;

public static class Profiler
{
    private static readonly ActivitySource Source = new("Oblatix.ManicTime.Server");

    /// <summary>
    /// Starts an activity of that name; null when nothing listens.
    /// </summary>
    public static Activity? Task(string name) => Source.StartActivity(name);
}
