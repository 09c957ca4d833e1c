/*
 * Holds one timesheet's settings as plain values. Properties can be read by anyone but are set
 * only through one Set method each, and each method assigns its argument with no check or
 * conversion.
 */
namespace Shared.Storage.Timesheets
{
    /// <summary>
    /// A timesheet as the target stores it; the values are set through the Set methods.
    /// </summary>
    public class Timesheet
    {
        /// <summary>
        /// The integer properties are stored exactly as given; this class never interprets or
        /// validates them.
        /// </summary>
        public int StateDateRangeType { get; private set; }
        /// <summary>
        /// StateStart and StateEnd are unparsed strings. Nothing requires the start to come before
        /// the end, or either to be non-null.
        /// </summary>
        public string StateStart { get; private set; }
        public string StateEnd { get; private set; }
        public int DateRangeType { get; private set; }
        public bool IgnoreEmptyDays { get; private set; }
        public int TagMatch { get; private set; }
        /// <summary>
        /// Tags and ExcludedTags are single strings that this class never splits. Nothing stops the
        /// same tag from appearing in both.
        /// </summary>
        public string Tags { get; private set; }
        public string ExcludedTags { get; private set; }
        public string ActivitySummaryTemplate { get; private set; }
        /// <summary>
        /// FormatTemplate and UseDefaultFormatTemplate are independent: setting one never changes
        /// the other.
        /// </summary>
        public string FormatTemplate { get; private set; }
        public int ActivitySummaryStyle { get; private set; }
        public bool UseDefaultFormatTemplate { get; private set; }
        public int TimeSummaryOptions { get; private set; }
        public bool DoNotAffectTimeTrackingCoverage { get; private set; }
        public int TimeSummaryType { get; private set; }
        public int Availability { get; private set; }
        /// <summary>
        /// IsReadOnly is only a flag. The Set methods still change the values while it is true.
        /// </summary>
        public bool IsReadOnly { get; private set; }

        /// <summary>
        /// Each Set method is a plain assignment, so calling it twice keeps the last value.
        /// </summary>
        public void SetStateDateRangeType(int value) => StateDateRangeType = value;
        public void SetStateStart(string value) => StateStart = value;
        public void SetStateEnd(string value) => StateEnd = value;
        public void SetDateRangeType(int value) => DateRangeType = value;
        public void SetIgnoreEmptyDays(bool value) => IgnoreEmptyDays = value;
        public void SetTagMatch(int value) => TagMatch = value;
        public void SetTags(string value) => Tags = value;
        public void SetExcludedTags(string value) => ExcludedTags = value;
        public void SetActivitySummaryTemplate(string value) => ActivitySummaryTemplate = value;
        public void SetFormatTemplate(string value) => FormatTemplate = value;
        public void SetActivitySummaryStyle(int value) => ActivitySummaryStyle = value;
        public void SetUseDefaultFormatTemplate(bool value) => UseDefaultFormatTemplate = value;
        public void SetTimeSummaryOptions(int value) => TimeSummaryOptions = value;
        public void SetDoNotAffectTimeTrackingCoverage(bool value) => DoNotAffectTimeTrackingCoverage = value;
        public void SetTimeSummaryType(int value) => TimeSummaryType = value;
        public void SetAvailability(int value) => Availability = value;
        public void SetIsReadOnly(bool value) => IsReadOnly = value;
    }
}
