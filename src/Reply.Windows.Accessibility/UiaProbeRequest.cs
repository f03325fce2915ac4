namespace Reply.Windows.Accessibility;

public enum UiaProbeStatus
{
    Succeeded,
    TargetNotFound,
    TimedOut,
    Cancelled,
    WorkerUnavailable,
    Failed
}

internal enum SlackComposerTextPolicyDecision
{
    NotApplicable,
    Rejected,
    Verified
}

/// <summary>
/// Without a WindowHandle the probe reads the current foreground window. Text content is left out
/// unless IncludeText is set; lengths are always reported.
/// </summary>
public sealed record UiaProbeRequest
{
    public required UiaProbeBudget Budget { get; init; }
    public bool IncludeText { get; init; }
    public long? WindowHandle { get; init; }
}

public sealed record UiaProbeBudget
{
    public required int TimeoutMilliseconds { get; init; }
    public required int MaxTextLength { get; init; }
    public required int MaxNodes { get; init; }
    /// <summary>
    /// The window element is depth 0, so 0 reads the window alone.
    /// </summary>
    public required int MaxDepth { get; init; }

    public void Validate()
    {
        ArgumentOutOfRangeException.ThrowIfNegativeOrZero(TimeoutMilliseconds);
        // Zero is allowed: lengths are still reported, with no content.
        ArgumentOutOfRangeException.ThrowIfNegative(MaxTextLength);
        ArgumentOutOfRangeException.ThrowIfNegativeOrZero(MaxNodes);
        ArgumentOutOfRangeException.ThrowIfNegative(MaxDepth);
    }
}
