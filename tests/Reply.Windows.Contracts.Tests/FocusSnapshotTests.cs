/*
 * Tests the focus snapshot contract. A valid snapshot round-trips, and a snapshot whose draft,
 * selection or normalization list disagree is refused. The refusal comes when it is written or
 * read, and for a misordered normalization list, already when the target is built. The read test
 * changes one node of the serialized JSON and expects deserialization to throw.
 */
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Reply.Windows.Contracts.Tests;

public sealed class FocusSnapshotTests
{
    /// <summary>
    /// The draft "hi\nthere" is 8 characters long and already uses LF, matching its one
    /// normalization; the selection at 3 with length 5 covers "there" and ends exactly at the
    /// draft's end.
    /// </summary>
    private static FocusSnapshot Snapshot() => new()
    {
        Version = 1,
        SnapshotId = Guid.NewGuid(),
        TraceId = Guid.NewGuid(),
        CapturedAt = DateTimeOffset.UtcNow,
        Source = new ApplicationIdentity
        {
            Platform = PlatformKind.Windows,
            ApplicationId = "chat.exe",
            ApplicationName = "Chat",
            SurfaceKind = ApplicationSurfaceKind.DesktopApp,
            ChannelHint = ChannelKind.Unknown
        },
        Target = new FocusTarget
        {
            Kind = FocusTargetKind.MessageComposer,
            Editable = true,
            CurrentDraft = "hi\nthere",
            DraftNormalizations = [TextNormalizationKind.LineEndingsToLf],
            Selection = new TextSelection { Start = 3, Length = 5 },
            ScreenRect = new PhysicalScreenRect { X = 10, Y = 20, Width = 300, Height = 40 },
            TargetGeneration = 1
        },
        Conversation = new ConversationSnapshot
        {
            Participants = ["Ana"],
            Messages =
            [
                new ConversationMessage
                {
                    Index = 0,
                    SpeakerRole = ConversationSpeakerRole.Counterpart,
                    SpeakerName = "Ana",
                    Text = "lunch?",
                    EvidenceMethods = [AcquisitionMethod.Uia]
                }
            ]
        },
        Acquisition = new AcquisitionSummary { Methods = [AcquisitionMethod.Uia] }
    };

    [Fact]
    public void SnapshotRoundTrips()
    {
        var read = Json.RoundTrip(Snapshot());

        // TextSelection has only scalar members, so record equality compares it by value.
        Assert.Equal(new TextSelection { Start = 3, Length = 5 }, read.Target.Selection);
        Assert.Equal("lunch?", read.Conversation!.Messages[0].Text);
    }

    [Fact]
    public void InconsistentTargetIsRefusedWhenWritten()
    {
        var snapshot = Snapshot();

        // The draft still holds CRLF although LineEndingsToLf is listed, and this is caught on
        // serialization, not when the copy is made.
        Assert.Throws<ArgumentException>(() => JsonSerializer.Serialize(
            snapshot with { Target = snapshot.Target with { CurrentDraft = "hi\r\nthere" } }));
        // 6 plus 3 is 9, past the draft's 8 characters.
        Assert.Throws<ArgumentOutOfRangeException>(() => JsonSerializer.Serialize(
            snapshot with { Target = snapshot.Target with { Selection = new TextSelection { Start = 6, Length = 3 } } }));
        // Unlike the cases above, this order is refused already by the `with` initializer.
        Assert.Throws<ArgumentException>(() => snapshot.Target with
        {
            DraftNormalizations =
                [TextNormalizationKind.StructuralTrailingNewlineRemoved, TextNormalizationKind.LineEndingsToLf]
        });
    }

    [Theory]
    [InlineData("Version", "2")]
    [InlineData("Target.CurrentDraft", "\"hi\\r\\nthere\"")]
    [InlineData("Target.Selection", "{\"Start\":6,\"Length\":3}")]
    [InlineData("Target.DraftNormalizations", "[2,1]")]
    public void InvalidSnapshotIsRefusedWhenRead(string path, string value)
    {
        // Each row names a dotted path and replaces that JSON node with an invalid value.
        var node = JsonSerializer.SerializeToNode(Snapshot())!;
        var names = path.Split('.');
        // Walks every name but the last to reach the parent node, so the last name can be
        // assigned.
        var parent = names[..^1].Aggregate(node, (current, name) => current[name]!);
        parent[names[^1]] = JsonNode.Parse(value);

        // ThrowsAny is used because the rows throw ArgumentException as well as
        // ArgumentOutOfRangeException.
        Assert.ThrowsAny<ArgumentException>(() => node.Deserialize<FocusSnapshot>());
    }
}
