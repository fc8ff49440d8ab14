/*
 * Immutable record holding an enabled flag, an optional date and a count.
 */
using System;

internal record OptionSnapshot(bool IsEnabled, DateOnly? SinceDate, int? MaxCount);
