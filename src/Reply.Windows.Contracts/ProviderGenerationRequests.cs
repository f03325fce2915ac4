/*
 * Immutable request records carry what a provider needs to produce reply drafts or a bilingual
 * brief. Both carry trace and operation identifiers, a privacy mode and an optional preferred
 * model. Required members must be set when the object is created, and optional ones stay null when
 * unset.
 */
namespace Reply.Windows.Contracts;

public sealed record GenerateDraftCandidates
{
    public required string TraceId { get; init; }

    public required string OperationId { get; init; }

    public required VisionPrivacyMode PrivacyMode { get; init; }

    public required ChannelKind ChannelHint { get; init; }

    public required string Locale { get; init; }

    /// <summary>
    /// No range check is done here, so zero or negative values pass through unchanged.
    /// </summary>
    public required int Count { get; init; }

    public string? ConversationTitle { get; init; }

    public string? CounterpartName { get; init; }

    public ConversationSpeakerRole? NewestSpeaker { get; init; }

    public required IReadOnlyList<ObservedMessage> Messages { get; init; }

    public string? Intent { get; init; }

    public string? PreferredModel { get; init; }
}

public sealed record GenerateBilingualBrief
{
    public required string TraceId { get; init; }

    public required string OperationId { get; init; }

    public required VisionPrivacyMode PrivacyMode { get; init; }

    public required string WindowText { get; init; }

    public required IReadOnlyList<string> Replies { get; init; }

    public string? PreferredModel { get; init; }
}
