namespace Reply.Windows.Contracts;

/// <summary>
/// One message seen in a capture. Evidence lists what the speaker role was inferred from.
/// </summary>
public sealed record ObservedMessage
{
    public required int Index { get; init; }

    public required ObservedMessageKind Kind { get; init; }

    public required ConversationSpeakerRole SpeakerRole { get; init; }

    public string? SpeakerName { get; init; }

    public required string Text { get; init; }

    public required IReadOnlyList<ObservationEvidence> Evidence { get; init; }

    public required ObservedMessageQuality Quality { get; init; }
}

public sealed record AcquisitionSummary
{
    /// <summary>
    /// The acquisition methods that produced the snapshot.
    /// </summary>
    public required IReadOnlyList<AcquisitionMethod> Methods { get; init; }
}
