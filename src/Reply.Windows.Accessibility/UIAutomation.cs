/*
 * Records carry the outcome of a UI Automation probe as plain data: an optional window, element
 * observations, and text that may be withheld or cut short. UiaSensitiveText.Project keeps each
 * text's full length and a truncation flag, and includes content only on request and only up to a
 * maximum length. UiaTreeReader.Read walks the control view depth first from a root element and
 * calls Observe on each element it visits. Nodes are numbered in visit order, so each one can
 * point back to its parent's number. Limits that stop the walk are collected as sorted,
 * de-duplicated limitation codes, and the focused element is picked from the collected nodes.
 */
using System.Diagnostics.CodeAnalysis;
using Reply.Windows.Contracts;
using UIA = System.Windows.Automation;

namespace Reply.Windows.Accessibility;

public sealed record UiaProbeResult
{
    public required UiaProbeStatus Status { get; init; }
    public required DateTimeOffset ObservedAt { get; init; }
    public required long ElapsedMilliseconds { get; init; }
    public UiaWindowObservation? Window { get; init; }
    public UiaElementObservation? FocusedElement { get; init; }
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
    /// <summary>
    /// Equals the node's index in the list that Read builds, so zero is the root.
    /// </summary>
    public required int Sequence { get; init; }
    public required int Depth { get; init; }
    /// <summary>
    /// Null only for the root, which also has Depth 0.
    /// </summary>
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
    /// <summary>
    /// Counts the whole source text, even when Content is withheld or cut.
    /// </summary>
    public required int Length { get; init; }
    public required bool Truncated { get; init; }
    /// <summary>
    /// Null when the request did not ask for text.
    /// </summary>
    public string? Content { get; init; }

    public static UiaSensitiveText Project(string value, bool includeText, int maximumLength)
    {
        // Zero is allowed: any non-empty text is then marked truncated, and its Content, if
        // included, is empty.
        ArgumentOutOfRangeException.ThrowIfNegative(maximumLength);
        // A null value counts as empty, which gives Length 0 and Truncated false.
        var text = value ?? string.Empty;
        // Example: with a 10-character value and maximumLength 4, this gives Length 10, Truncated
        // true, and, when includeText is set, Content with the first 4 characters.
        var truncated = text.Length > maximumLength;
        return new UiaSensitiveText
        {
            Length = text.Length,
            Truncated = truncated,
            Content = includeText ? text[..Math.Min(text.Length, maximumLength)] : null
        };
    }
}

/// <summary>
/// Walks the control view from a window, depth first, within the budget's node and depth limits.
/// Only plain observations leave the reader, never a UI Automation object.
/// </summary>
internal static class UiaTreeReader
{
    private const string NodeLimitReached = "uia-node-limit-reached";
    private const string DepthLimitReached = "uia-depth-limit-reached";

    internal static UiaTreeReadResult Read(
        UIA.AutomationElement root,
        UiaProbeRequest request,
        PhysicalScreenRect windowBounds,
        DateTimeOffset observedAt)
    {
        UIA.TreeWalker walker = UIA.TreeWalker.ControlViewWalker;
        List<UiaElementObservation> nodes = [];
        SortedSet<string> limitations = new(StringComparer.Ordinal);

        // Recursion depth is bounded by MaxDepth. Siblings are fetched one at a time, so a walk
        // that a limit cuts stops fetching elements there.
        void Visit(UIA.AutomationElement element, int depth, int? parentSequence)
        {
            // The index is taken before the add, so the root is 0 and each child's parentSequence
            // refers to an entry already in nodes.
            int sequence = nodes.Count;
            nodes.Add(Observe(element, sequence, depth, parentSequence, request));

            for (var child = walker.GetFirstChild(element); child is not null; child = walker.GetNextSibling(child))
            {
                // This check runs only after a child has been fetched. A leaf at MaxDepth
                // therefore records no limitation. With MaxDepth 0, only the root is observed, and
                // the code is added only if the root has a child.
                if (depth == request.Budget.MaxDepth)
                {
                    limitations.Add(DepthLimitReached);
                    return;
                }

                // This counts nodes already observed, so a child is never added once MaxNodes is
                // reached. The root is observed before any check, so at least one node always
                // results.
                if (nodes.Count >= request.Budget.MaxNodes)
                {
                    limitations.Add(NodeLimitReached);
                    return;
                }

                Visit(child, depth + 1, sequence);
            }
        }

        // The root starts at depth 0 with no parent.
        Visit(root, 0, null);

        return new UiaTreeReadResult
        {
            Nodes = nodes,
            // In depth-first order a descendant follows its ancestors, so the last node with
            // keyboard focus is the innermost one.
            FocusedElement = nodes.LastOrDefault(node => node.HasKeyboardFocus),
            Limitations = [.. limitations]
        };
    }

    /// <summary>
    /// "ControlType.Edit" becomes "Edit", the form the composer text policy compares.
    /// </summary>
    internal static string ControlTypeName(UIA.ControlType controlType)
    {
        // Only the prefix text is removed; a name without it passes through unchanged.
        return controlType.ProgrammaticName.Replace("ControlType.", string.Empty, StringComparison.Ordinal);
    }

    /// <summary>
    /// UI Automation reports an element without bounds as an empty rectangle, which maps to null.
    /// </summary>
    internal static PhysicalScreenRect? ToScreenRect(System.Windows.Rect rect)
    {
        // Each field is rounded on its own with Math.Round's default midpoint-to-even rule, so
        // 10.5 becomes 10 and 11.5 becomes 12. The rounded right edge can therefore differ from
        // the rounded X plus the rounded Width.
        return rect.IsEmpty
            ? null
            : new PhysicalScreenRect
            {
                X = (int)Math.Round(rect.X),
                Y = (int)Math.Round(rect.Y),
                Width = (int)Math.Round(rect.Width),
                Height = (int)Math.Round(rect.Height)
            };
    }

    private static UiaElementObservation Observe(
        UIA.AutomationElement element,
        int sequence,
        int depth,
        int? parentSequence,
        UiaProbeRequest request)
    {
        UIA.AutomationElement.AutomationElementInformation current = element.Current;
        // Applies the request's text switch and length cap alike to the name, the value and the
        // selection.
        UiaSensitiveText Project(string text) =>
            UiaSensitiveText.Project(text, request.IncludeText, request.Budget.MaxTextLength);

        UiaSensitiveText? value = null;
        var editable = false;
        // IsEditable is true only for an element with a ValuePattern that is not read-only.
        // Without the pattern, Value stays null and the element counts as not editable.
        if (element.TryGetCurrentPattern(UIA.ValuePattern.Pattern, out var valuePattern))
        {
            UIA.ValuePattern.ValuePatternInformation valueCurrent = ((UIA.ValuePattern)valuePattern).Current;
            value = Project(valueCurrent.Value);
            editable = !valueCurrent.IsReadOnly;
        }

        UiaSensitiveText? selectedText = null;
        // The selection is read only when the text pattern supports selection, so Value and
        // SelectedText are independent of each other.
        if (element.TryGetCurrentPattern(UIA.TextPattern.Pattern, out var textPatternObject)
            && textPatternObject is UIA.TextPattern textPattern
            && textPattern.SupportedTextSelection != UIA.SupportedTextSelection.None)
        {
            // GetText(-1) asks for each range's full text without a limit. The ranges are joined
            // with no separator, and only then does Project cap the result.
            selectedText = Project(string.Concat(textPattern.GetSelection().Select(range => range.GetText(-1))));
        }

        return new UiaElementObservation
        {
            Sequence = sequence,
            Depth = depth,
            ParentSequence = parentSequence,
            AutomationId = current.AutomationId,
            ControlType = ControlTypeName(current.ControlType),
            ClassName = current.ClassName,
            FrameworkId = current.FrameworkId,
            Name = Project(current.Name),
            Value = value,
            SelectedText = selectedText,
            Bounds = ToScreenRect(current.BoundingRectangle),
            Patterns = element.GetSupportedPatterns().Select(UIA.Automation.PatternName).ToArray(),
            IsEnabled = current.IsEnabled,
            IsOffscreen = current.IsOffscreen,
            IsKeyboardFocusable = current.IsKeyboardFocusable,
            HasKeyboardFocus = current.HasKeyboardFocus,
            IsEditable = editable
        };
    }
}
