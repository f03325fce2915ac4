/*
 * Record pairing a window candidate with its UI Automation root, physical screen bounds,
 * foreground flag and optional process start time.
 */
using Reply.Windows.Contracts;
using UIA = System.Windows.Automation;

namespace Reply.Windows.Accessibility;

internal sealed record ResolvedWindow
{
    internal required WindowCandidate Candidate { get; init; }

    internal required UIA.AutomationElement Root { get; init; }

    internal required PhysicalScreenRect Bounds { get; init; }

    /// <summary>
    /// The only property not marked required, so it stays null when left unset.
    /// </summary>
    internal DateTimeOffset? ProcessStartedAt { get; init; }

    internal required bool IsForeground { get; init; }
}
