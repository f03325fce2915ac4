/*
 * One captured message: index, speaker role, optional speaker name, text, optional screen
 * rectangle, and the acquisition methods recorded as evidence.
 */
namespace Reply.Windows.Contracts;

public sealed record ConversationMessage
{
    public required int Index { get; init; }

    public required ConversationSpeakerRole SpeakerRole { get; init; }

    public string? SpeakerName { get; init; }

    public required string Text { get; init; }

    public PhysicalScreenRect? ScreenRect { get; init; }

    public required IReadOnlyList<AcquisitionMethod> EvidenceMethods { get; init; }
}
