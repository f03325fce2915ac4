using System.Diagnostics.CodeAnalysis;
using Reply.Windows.Contracts;
using UIA = System.Windows.Automation;

namespace Reply.Windows.Accessibility;

internal sealed record ResolvedWindow
{
    /// <summary>
    /// Declared because the copy constructor would otherwise remove the implicit parameterless one.
    /// </summary>
    public ResolvedWindow()
    {
    }

    /// <summary>
    /// Used by with-expressions; the attribute tells the compiler every required member is set
    /// here.
    /// </summary>
    [SetsRequiredMembers]
    private ResolvedWindow(ResolvedWindow original)
    {
        Candidate = original.Candidate;
        Root = original.Root;
        Bounds = original.Bounds;
        ProcessStartedAt = original.ProcessStartedAt;
        IsForeground = original.IsForeground;
    }

    internal required WindowCandidate Candidate { get; init; }

    internal required UIA.AutomationElement Root { get; init; }

    internal required PhysicalScreenRect Bounds { get; init; }

    internal DateTimeOffset? ProcessStartedAt { get; init; }

    internal required bool IsForeground { get; init; }
}
