/*
 * Records and enums that carry a UI Automation element chosen as an action target, and the outcome
 * of qualifying it. A target holds the owning process and window identity, the element's UI
 * Automation identity, a profile, the draft text with its selection and normalizations, and its
 * screen bounds. A result pairs a Qualified or Rejected status with an optional target and error
 * code. Both records keep their member values out of their string forms.
 */
using System.Text;
using Reply.Windows.Contracts;

namespace Reply.Windows.Accessibility;

internal sealed record UiaActionTarget
{
    internal required int ProcessId { get; init; }
    internal required DateTimeOffset ProcessStartedAt { get; init; }
    internal required IntPtr WindowHandle { get; init; }
    internal required IntPtr ForegroundWindowHandle { get; init; }
    /// <summary>
    /// Record equality compares this array by reference, so two targets with equal runtime ids held
    /// in different arrays are not equal.
    /// </summary>
    internal required int[] RuntimeId { get; init; }
    internal required string AutomationId { get; init; }
    internal required string ClassName { get; init; }
    internal required string ControlType { get; init; }
    internal required UiaActionTargetProfile Profile { get; init; }
    internal string? PackageFamilyName { get; init; }

    internal required string Draft { get; init; }
    internal required IReadOnlyList<TextNormalizationKind> DraftNormalizations { get; init; }
    internal required TextSelection Selection { get; init; }
    internal required PhysicalScreenRect Bounds { get; init; }

    public override string ToString() => "[host-only-uia-action-target]";

    /// <summary>
    /// Returning false adds no member values to the printed form, so the draft text and handles
    /// stay out of any string built from the record.
    /// </summary>
    private bool PrintMembers(StringBuilder builder) => false;
}

internal sealed record UiaActionTargetResult
{
    internal required UiaActionTargetStatus Status { get; init; }
    internal UiaActionTarget? Target { get; init; }
    internal string? ErrorCode { get; init; }
    /// <summary>
    /// A Qualified status without a Target still counts as not succeeded, so callers need not check
    /// both.
    /// </summary>
    internal bool Succeeded => Status == UiaActionTargetStatus.Qualified && Target is not null;

    private bool PrintMembers(StringBuilder builder) => false;
}

internal enum UiaActionTargetStatus
{
    Qualified,
    /// <summary>
    /// A rejected result carries an ErrorCode and no Target.
    /// </summary>
    Rejected
}

internal enum UiaActionTargetProfile
{
    Standard,
    /// <summary>
    /// The Slack Store composer, whose draft UiaTextProviderNormalizationPolicy verifies.
    /// </summary>
    SlackComposer
}
