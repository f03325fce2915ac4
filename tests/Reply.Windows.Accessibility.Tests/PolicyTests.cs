/*
 * Tests two checks: the Slack composer text policy and window eligibility. Each policy case passes
 * a package, control type, writability, a value draft, a draft and that draft split into prefix,
 * selected text and suffix. The eligibility test changes one field of a fixed window at a time
 * with `with`.
 */
namespace Reply.Windows.Accessibility.Tests;

public sealed class UiaTextProviderNormalizationPolicyTests
{
    private const string Slack = UiaTextProviderNormalizationPolicy.SlackStorePackageFamilyName;

    /// <summary>
    /// Each row gives one reason to stay out of scope: another package, a Document control, no
    /// value draft, or a draft with no trailing line feed.
    /// </summary>
    [Theory]
    [InlineData("other_8wekyb3d8bbwe", "Edit", true, "hi\n", "hi\n", "hi\n", "", "")]
    [InlineData(Slack, "Document", true, "hi\n", "hi\n", "hi\n", "", "")]
    [InlineData(Slack, "Edit", true, null, "hi\n", "hi\n", "", "")]
    [InlineData(Slack, "Edit", true, "hi", "hi", "hi", "", "")]
    public void OutOfScopeOrWithoutTrailingLineFeedIsNotApplicable(
        string? package, string controlType, bool writable, string? valueDraft, string draft, string prefix, string selected, string suffix)
    {
        Assert.Equal(
            SlackComposerTextPolicyDecision.NotApplicable,
            UiaTextProviderNormalizationPolicy.EvaluateSlackComposer(
                package, controlType, writable, valueDraft, draft, prefix, selected, suffix));
    }

    /// <summary>
    /// Rows: read-only, a value draft that differs from the draft, a split whose pieces "h", "" and
    /// "" do not rebuild "hi", and a selection running to the draft's end. The third row differs
    /// from the last NotApplicable row above only in its prefix, yet it is rejected.
    /// </summary>
    [Theory]
    [InlineData(false, "hi\n", "hi\n", "hi\n", "", "")]
    [InlineData(true, "hi there\n", "hi\n", "hi\n", "", "")]
    [InlineData(true, "hi", "hi", "h", "", "")]
    [InlineData(true, "hi\n", "hi\n", "h", "i\n", "")]
    public void ReadOnlyInconsistentOrSelectedToTheEndIsRejected(
        bool writable, string valueDraft, string draft, string prefix, string selected, string suffix)
    {
        // The package is upper-cased here, so these rows also show that the package match ignores
        // case.
        Assert.Equal(
            SlackComposerTextPolicyDecision.Rejected,
            UiaTextProviderNormalizationPolicy.EvaluateSlackComposer(
                Slack.ToUpperInvariant(), "Edit", writable, valueDraft, draft, prefix, selected, suffix));
    }

    [Fact]
    public void ACaretInAConsistentDraftIsVerified()
    {
        // The value draft has CRLF line endings and the draft has LF, yet they count as
        // consistent; the caret sits between "a\n" and "b\n".
        Assert.Equal(
            SlackComposerTextPolicyDecision.Verified,
            UiaTextProviderNormalizationPolicy.EvaluateSlackComposer(
                Slack, "Edit", true, "a\r\nb\r\n", "a\nb\n", "a\n", "", "b\n"));
    }
}

public sealed class WindowResolverTests
{
    /// <summary>
    /// The baseline is visible, 800 by 600, and not a tool window, so it is eligible; each
    /// assertion below breaks one of these.
    /// </summary>
    private static readonly WindowCandidate Window = new()
    {
        WindowHandle = 0x10,
        ProcessId = 42,
        IsVisible = true,
        IsToolWindow = false,
        IsAppWindow = false,
        Width = 800,
        Height = 600,
        WindowTitle = "Chat",
        NativeClassName = "Chrome_WidgetWin_1",
        AutomationId = "",
        AutomationName = "Chat",
        AutomationControlType = "Window"
    };

    [Fact]
    public void OnlyVisibleSizedAppWindowsAreEligible()
    {
        Assert.True(WindowResolver.IsEligible(Window));
        Assert.True(WindowResolver.IsEligible(Window with { IsToolWindow = true, IsAppWindow = true }));
        Assert.False(WindowResolver.IsEligible(Window with { IsToolWindow = true }));
        Assert.False(WindowResolver.IsEligible(Window with { IsVisible = false }));
        Assert.False(WindowResolver.IsEligible(Window with { Height = 0 }));
        // Negative infinity is the width UI Automation gives an empty rectangle.
        Assert.False(WindowResolver.IsEligible(Window with { Width = double.NegativeInfinity }));
    }
}
