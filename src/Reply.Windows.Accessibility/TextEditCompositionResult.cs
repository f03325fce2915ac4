/*
 * Models the result of probing an element, identified by its runtime id list, for text-edit
 * composition: a state plus an optional error code.
 */
namespace Reply.Windows.Accessibility;

internal sealed record TextEditCompositionResult
{
    internal required TextEditCompositionState State { get; init; }
    internal string? ErrorCode { get; init; }
}

internal enum TextEditCompositionState
{
    Unknown,
    Unsupported,
    Inactive,
    Active
}

internal interface ITextEditCompositionProbe
{
    TextEditCompositionResult Detect(IReadOnlyList<int> runtimeId);
}
