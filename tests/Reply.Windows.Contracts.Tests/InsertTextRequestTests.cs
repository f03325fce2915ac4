/*
 * Tests the insert text request. A valid request round-trips, while a bad mode, an empty lease id,
 * or a malformed draft hash is refused when written. A bad value in the JSON text is refused when
 * it is read.
 */
using System.Text.Json;

namespace Reply.Windows.Contracts.Tests;

public sealed class InsertTextRequestTests
{
    private static InsertTextRequest Request() => new()
    {
        OperationId = Guid.NewGuid(),
        LeaseId = Guid.NewGuid(),
        ExpectedSnapshotId = Guid.NewGuid(),
        ExpectedTargetGeneration = 1,
        ExpectedDraftHash = "sha256:" + new string('a', 64),
        Text = "see you at noon",
        Mode = InsertMode.ReplaceDraft
    };

    [Fact]
    public void RequestRoundTrips()
    {
        Assert.Equal(InsertMode.ReplaceDraft, Json.RoundTrip(Request()).Mode);
    }

    [Fact]
    public void InvalidRequestsAreRefused()
    {
        var valid = Request();
        // Building these copies does not throw; each breaks one rule: unknown mode, empty lease
        // id, an upper-case hash, a hash one character short.
        InsertTextRequest[] invalid =
        [
            valid with { Mode = InsertMode.Unknown },
            valid with { LeaseId = Guid.Empty },
            valid with { ExpectedDraftHash = "sha256:" + new string('A', 64) },
            valid with { ExpectedDraftHash = "sha256:" + new string('a', 63) }
        ];

        foreach (var request in invalid)
        {
            Assert.Throws<ArgumentException>(() => JsonSerializer.Serialize(request));
        }

        // The serialized mode number 3 is replaced with 0, and the read must fail.
        var unsetMode = JsonSerializer.Serialize(valid).Replace("\"Mode\":3", "\"Mode\":0");
        Assert.Throws<ArgumentException>(() => JsonSerializer.Deserialize<InsertTextRequest>(unsetMode));

        // The hash becomes JSON null, and this is refused with ArgumentException, not with
        // JsonException.
        var nullHash = JsonSerializer.Serialize(valid).Replace($"\"{valid.ExpectedDraftHash}\"", "null");
        Assert.Throws<ArgumentException>(() => JsonSerializer.Deserialize<InsertTextRequest>(nullHash));
    }
}
