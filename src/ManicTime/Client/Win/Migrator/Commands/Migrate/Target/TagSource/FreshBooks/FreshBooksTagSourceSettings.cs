/*
 * Defines the target-side FreshBooks tag source settings that FreshBooksHelper serializes into a
 * tag source document. Most fields carry over from the source settings as they are, while
 * Documents embeds the per-project daily time entry records that are read separately from the
 * source database.
 */
using System;
using Oblatix.ManicTime.Shared.TimeSheet;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Plugins.FreshBooks;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.TagSource.FreshBooks
{
    public class FreshBooksTagSourceSettings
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
        public FreshBooksDailyTimeEntryPerProjectDocument[] Documents { get; set; }
    }
}
