using Oblatix.ManicTime.Shared.Intervals;

namespace Oblatix.ManicTime.Server.Querying;

/// <summary>
/// One user's timeline as the reports read it; TaggedTimes is null when it holds no tag data.
/// </summary>
public record ActivityTimeTimeline(int OwnerId, TimeInterval[] ActiveTimes, TimeInterval[]? TaggedTimes);
