/*
 * Tests a vision observation record: it round-trips through JSON, and its setters check schema
 * version, quality score and stable codes. Each test starts from one valid observation and changes
 * a single property with `with`. A bad value throws during that initializer.
 */
namespace Reply.Windows.Contracts.Tests;

public sealed class ConversationObservationTests
{
    /// <summary>
    /// A valid baseline: schema version 1, a score inside 0 to 1, and a warning that is a stable
    /// code.
    /// </summary>
    private static ConversationObservation Observation() => new()
    {
        SchemaVersion = 1,
        TraceId = "trace-1",
        OperationId = "operation-1",
        Provider = "vision",
        Model = "model-1",
        PromptVersion = "prompt-1",
        ScreenshotHash = "sha256:" + new string('b', 64),
        Messages =
        [
            new ObservedMessage
            {
                Index = 0,
                Kind = ObservedMessageKind.Text,
                SpeakerRole = ConversationSpeakerRole.LocalUser,
                Text = "on my way",
                Evidence = [ObservationEvidence.BubbleAlignment, ObservationEvidence.BubbleColor],
                Quality = ObservedMessageQuality.High
            }
        ],
        NewestSpeaker = ConversationSpeakerRole.LocalUser,
        ComposerRect = new CaptureImageRect { X = 0, Y = 900, Width = 800, Height = 60 },
        Usable = true,
        QualityScore = 0.9,
        Warnings = ["low-contrast"]
    };

    [Fact]
    public void ObservationRoundTrips()
    {
        // The check only compares JSON, so the evidence order is asserted directly.
        var read = Json.RoundTrip(Observation());

        Assert.Equal(ObservationEvidence.BubbleColor, read.Messages[0].Evidence[1]);
    }

    [Fact]
    public void SchemaVersionAndQualityScoreAreBounded()
    {
        var valid = Observation();

        // The throw comes from the `with` initializer itself, so no serialization is involved.
        Assert.Throws<ArgumentOutOfRangeException>(() => valid with { SchemaVersion = 2 });
        // Both ends, 0 and 1, are inclusive.
        Assert.Equal(0, (valid with { QualityScore = 0 }).QualityScore);
        Assert.Equal(1, (valid with { QualityScore = 1 }).QualityScore);
        // NaN and infinity fail as well as values just outside the range.
        foreach (var score in new[] { -0.01, 1.0001, double.NaN, double.PositiveInfinity })
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => valid with { QualityScore = score });
        }
    }

    [Fact]
    public void RejectionReasonAndWarningsMustBeStableCodes()
    {
        var valid = Observation();

        Assert.Null((valid with { RejectionReason = null }).RejectionReason);
        // Digits may form a word of their own, as in "2".
        Assert.Equal("uia-timeout-2", (valid with { RejectionReason = "uia-timeout-2" }).RejectionReason);
        // Each code breaks one rule: an upper-case letter, a doubled hyphen, a trailing hyphen, a
        // trailing line feed.
        foreach (var code in new[] { "Uia-timeout", "uia--timeout", "uia-", "uia-timeout\n" })
        {
            Assert.Throws<ArgumentException>(() => valid with { RejectionReason = code });
            // A single bad item fails the whole warnings list.
            Assert.Throws<ArgumentException>(() => valid with { Warnings = ["low-contrast", code] });
        }

        Assert.Throws<ArgumentNullException>(() => valid with { Warnings = null! });
    }
}
