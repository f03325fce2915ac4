/*
 * Tests text projection and selection normalization. Projection keeps the full length while
 * cutting or dropping content. Normalization turns CR and CRLF into LF, can trim one trailing
 * newline, and returns null when prefix and selection do not fit the draft.
 */
namespace Reply.Windows.Accessibility.Tests;

public sealed class UiaSensitiveTextTests
{
    [Fact]
    public void ProjectKeepsTheFullLengthWhenContentIsCutOrOmitted()
    {
        // Content is cut to 4 characters, yet Length still reports all 6.
        Assert.Equal(
            new UiaSensitiveText { Length = 6, Truncated = true, Content = "abcd" },
            UiaSensitiveText.Project("abcdef", includeText: true, maximumLength: 4));
        // With text left out, Truncated is still true, because 6 exceeds the limit of 4.
        Assert.Equal(
            new UiaSensitiveText { Length = 6, Truncated = true, Content = null },
            UiaSensitiveText.Project("abcdef", includeText: false, maximumLength: 4));
        Assert.Throws<ArgumentOutOfRangeException>(() => UiaSensitiveText.Project("a", true, -1));
    }
}

public sealed class UiaTextSelectionNormalizerTests
{
    [Fact]
    public void NormalizesCrlfAndLoneCr()
    {
        // "a\r\n" becomes "a\n", so the selection starts at 2, and "b\r" becomes "b\n", so it is 2
        // long.
        var selection = UiaTextSelectionNormalizer.Normalize("a\r\nb\rc", "a\r\n", "b\r", false)!;

        Assert.Equal("a\nb\nc", selection.Draft);
        Assert.Equal(2, selection.SelectionStart);
        Assert.Equal(2, selection.SelectionLength);
    }

    [Fact]
    public void TrimsOneStructuralNewlineAndClampsTheSelection()
    {
        // The trailing "\n" is trimmed, so a selection of that newline clamps to a caret at 2.
        Assert.Equal(
            new UiaNormalizedTextSelection { Draft = "ab", SelectionStart = 2, SelectionLength = 0 },
            UiaTextSelectionNormalizer.Normalize("ab\n", "ab", "\n", true));
        // "a\r\n\r\n" normalizes to "a\n\n"; one newline is trimmed to "a\n", and the selection of
        // 3 clamps to 2.
        Assert.Equal(
            new UiaNormalizedTextSelection { Draft = "a\n", SelectionStart = 0, SelectionLength = 2 },
            UiaTextSelectionNormalizer.Normalize("a\r\n\r\n", "", "a\r\n\r\n", true));
    }

    /// <summary>
    /// Rows: a prefix that does not start the draft, a selection that does not follow it, a
    /// selection past the end, and a prefix longer than the draft.
    /// </summary>
    [Theory]
    [InlineData("abc", "x", "")]
    [InlineData("abc", "a", "c")]
    [InlineData("abc", "ab", "cd")]
    [InlineData("abc", "abcd", "")]
    public void RejectsASelectionThatDoesNotMatchTheDraft(string draft, string prefix, string selected)
    {
        Assert.Null(UiaTextSelectionNormalizer.Normalize(draft, prefix, selected, true));
    }
}
