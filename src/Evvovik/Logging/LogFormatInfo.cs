namespace Evvovik.Logging
{
    /// <summary>
    /// The separators of the log file format: each record is RecordSeparator, date, UnitSeparator, [Level], UnitSeparator,
    /// message, UnitSeparator, exception, RecordSeparator.
    /// The symbols for the ASCII separators are used, since the control characters themselves are ignored by culture-sensitive comparisons.
    /// </summary>
    public static class LogFormatInfo
    {
        /// <summary>
        /// Changing either value breaks parsing of log files already written with the old one.
        /// </summary>
        public const string RecordSeparator = "\u241E";

        public const string UnitSeparator = "\u241F";
    }
}
