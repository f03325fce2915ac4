/*
 * Pairs one window's native properties (handle, process, visibility, style flags, size, title,
 * class) with its UI Automation id, name and control type.
 */
namespace Reply.Windows.Accessibility;

/// <summary>
/// As a record, two candidates are equal when all properties match; every required property must be
/// set at creation and cannot change afterwards.
/// </summary>
public sealed record WindowCandidate
{
    public required long WindowHandle { get; init; }
    public required int ProcessId { get; init; }
    public required bool IsVisible { get; init; }
    public required bool IsToolWindow { get; init; }
    public required bool IsAppWindow { get; init; }
    public required double Width { get; init; }
    public required double Height { get; init; }
    public required string WindowTitle { get; init; }
    public required string NativeClassName { get; init; }
    public required string AutomationId { get; init; }
    public required string AutomationName { get; init; }
    public required string AutomationControlType { get; init; }
}
