namespace Reply.Windows.Contracts;

/// <summary>
/// A selection in UTF-16 indexes of the draft; a caret has Length 0.
/// </summary>
public sealed record TextSelection
{
    public required int Start { get; init; }

    public required int Length { get; init; }

    public void ValidateAgainst(string draft)
    {
        ArgumentNullException.ThrowIfNull(draft);

        // The length test uses subtraction, so start plus length cannot overflow. A caret at the
        // draft's end is inside it.
        if (Start < 0 || Length < 0 || Start > draft.Length || Length > draft.Length - Start)
        {
            throw new ArgumentOutOfRangeException(
                nameof(draft),
                "Selection must lie inside the current draft.");
        }
    }
}
