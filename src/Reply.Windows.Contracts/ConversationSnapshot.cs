/*
 * A captured conversation: an optional title, the participant names, and its messages.
 */
namespace Reply.Windows.Contracts;

public sealed record ConversationSnapshot
{
    public string? Title { get; init; }

    public required IReadOnlyList<string> Participants { get; init; }

    public required IReadOnlyList<ConversationMessage> Messages { get; init; }
}
