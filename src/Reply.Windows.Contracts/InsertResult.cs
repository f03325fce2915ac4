/*
 * Records the outcome of an insert attempt: its status, whether focus was kept, how the insert was
 * verified and the target generation, with optional method, clipboard, draft-hash and error
 * details.
 */
namespace Reply.Windows.Contracts;

public sealed record InsertResult
{
    public required InsertStatus Status { get; init; }
    public InsertMethod? Method { get; init; }
    public required bool FocusPreserved { get; init; }
    public bool? ClipboardRestored { get; init; }
    public required InsertVerification Verification { get; init; }
    public required long TargetGeneration { get; init; }
    public string? ObservedDraftHash { get; init; }
    public string? ErrorCode { get; init; }
}
