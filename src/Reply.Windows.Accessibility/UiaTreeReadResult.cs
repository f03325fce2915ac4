/*
 * Bundles the UI Automation nodes read from a tree, the focused element (possibly null), and
 * limitation strings noted during the read.
 */
namespace Reply.Windows.Accessibility;

internal sealed record UiaTreeReadResult
{
    internal required IReadOnlyList<UiaElementObservation> Nodes { get; init; }
    internal UiaElementObservation? FocusedElement { get; init; }
    internal required IReadOnlyList<string> Limitations { get; init; }
}
