using System.Diagnostics.CodeAnalysis;
using Reply.Windows.Contracts;
using UIA3 = System.Windows.Automation;
using UIA2 = System.Windows.Automation.Automation;

namespace Reply.Windows.Accessibility;

public sealed record UiaProbeResult
{
    public required UiaProbeStatus Status { get; init; }
    public required DateTimeOffset ObservedAt { get; init; }
    public required long ElapsedMilliseconds { get; init; }
    public UiaWindowObservation? Window { get; init; }
    public UiaElementObservation? FocusedElement { get; init; }
    /// <summary>
    /// Empty by default, so a result built without nodes or limitations has no null list.
    /// </summary>
    public IReadOnlyList<UiaElementObservation> Nodes { get; init; } = [];
    public IReadOnlyList<string> Limitations { get; init; } = [];
    public UiaProbeError? Error { get; init; }
}

public sealed record UiaWindowObservation
{
    public required int ProcessId { get; init; }
    public DateTimeOffset? ProcessStartedAt { get; init; }
    public required long WindowHandle { get; init; }
    public required string AutomationId { get; init; }
    public required string ClassName { get; init; }
    public required string FrameworkId { get; init; }
    public required UiaSensitiveText Title { get; init; }
    public required PhysicalScreenRect Bounds { get; init; }
    public required bool IsForeground { get; init; }
}

public sealed record UiaElementObservation
{
    public required int Sequence { get; init; }
    public required int Depth { get; init; }
    public int? ParentSequence { get; init; }
    public required string AutomationId { get; init; }
    public required string ControlType { get; init; }
    public required string ClassName { get; init; }
    public required string FrameworkId { get; init; }
    public required UiaSensitiveText Name { get; init; }
    public UiaSensitiveText? Value { get; init; }
    public UiaSensitiveText? SelectedText { get; init; }
    public PhysicalScreenRect? Bounds { get; init; }
    public IReadOnlyList<string> Patterns { get; init; } = [];
    public required bool IsEnabled { get; init; }
    public required bool IsOffscreen { get; init; }
    public required bool IsKeyboardFocusable { get; init; }
    public required bool HasKeyboardFocus { get; init; }
    public required bool IsEditable { get; init; }
}

public sealed record UiaSensitiveText
{
    public required int Length { get; init; }
    public required bool Truncated { get; init; }
    public string? Content { get; init; }

    /// <summary>
    /// Length keeps the full text length even when Content is cut or omitted. For "abcdef" with
    /// maximumLength 4: Length 6, Truncated true, Content "abcd".
    /// </summary>
    public static UiaSensitiveText Project(string value, bool includeText, int maximumLength)
    {
        // Zero is allowed and gives an empty Content when text is included.
        ArgumentOutOfRangeException.ThrowIfNegative(maximumLength);
        // A null value is recorded as empty text with Length 0.
        var text = value ?? string.Empty;
        // Truncated depends only on length, so it can be true while includeText is false and
        // Content is null.
        var truncated = text.Length > maximumLength;
        return new UiaSensitiveText
        {
            Length = text.Length,
            Truncated = truncated,
            Content = includeText ? text[..Math.Min(text.Length, maximumLength)] : null
        };
    }
}
