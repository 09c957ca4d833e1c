/*
 * Combines several weighted steps into one overall percentage and logs it whenever the
 * whole-number part changes. Each GetReporter call registers a step and returns a callback that
 * recomputes that step's weight; the reported value is always the sum of all registered steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using ManicTime.Client.Win.Migrator.Infrastructure;
using ManicTime.Client.Win.Migrator.Infrastructure.ConsoleWriting;
using ManicTime.Client.Win.Migrator.Infrastructure.Logging;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate
{
    public class ProgressReport
    {
        int _lastPercentage = 0;

        readonly List<ProgressStep> _steps = new List<ProgressStep>();

        public Action<long> GetReporter(long totalValue, double totalPct)
        {
            var step = new ProgressStep();
            _steps.Add(step);
            return processed =>
            {
                // Processed is clamped to 0..totalValue and scaled to the step's share; e.g.
                // totalValue 4, totalPct 50, processed 3 gives 37.5.
                step.Weight = Math.Max(Math.Min(processed, totalValue), 0)*totalPct/totalValue;

                Report(_steps.Sum(result => result.Weight));
            };
        }

        public void ReportCompleted()
        {
            Report(100);
        }

        void Report(double pct)
        {
            var p = (int)pct;
            // The percentage is truncated, so repeated calls within the same whole percent log
            // nothing.
            if (_lastPercentage != p)
            {
                _lastPercentage = p;
                MigratorLogger.Log(new ConsoleEntry.Progress(p));
            }
        }

        internal class ProgressStep
        {
            public double Weight { get; set; }
        }
    }
}
