/*
 * Settings of a FreshBooks tag source as the source stores them: its OAuth credentials, its
 * projects, an optional last work update range whose ends may each be missing, and rounding and
 * grouping options.
 */
using System;
using Oblatix.ManicTime.Shared.TimeSheet;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Plugins.FreshBooks
{
    public class SourceFreshBooksTagSourceSettings
    {
        public FreshBooksOAuthCredentials FreshBooksOAuthCredentials { get; set; }
        public FreshBooksProjectDto[] ProjectModelItems { get; set; }
        public DateTime? LastWorkUpdateFrom { get; set; }
        public DateTime? LastWorkUpdateTo { get; set; }
        public bool EnableRounding { get; set; }
        public bool NeverRoundToZero { get; set; }
        public int RoundingPrecisionInMinutes { get; set; }
        public RoundingOption RoundingOption { get; set; }
        public FreshBooksSyncGroupOption GroupByOption { get; set; }
    }
}
