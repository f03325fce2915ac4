/*
 * Holds a draft string and a selection within it, given as a start offset and a length.
 */
namespace Reply.Windows.Accessibility;

internal sealed record UiaNormalizedTextSelection
{
    internal required string Draft { get; init; }
    internal required int SelectionStart { get; init; }
    internal required int SelectionLength { get; init; }
}
