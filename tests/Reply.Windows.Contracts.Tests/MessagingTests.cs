/*
 * Tests messaging contracts: draft generation requests round-trip, and results with another schema
 * version are refused on read. For ASR session starts, optional hints may be absent while required
 * members may not. A response envelope carrying a protocol error round-trips.
 */
using System.Text.Json;

namespace Reply.Windows.Contracts.Tests;

public sealed class ProviderGenerationTests
{
    [Fact]
    public void GenerateDraftCandidatesRoundTrips()
    {
        // A request whose message carries a speaker name and sender-label evidence, so the round
        // trip covers these optional parts.
        var request = new GenerateDraftCandidates
        {
            TraceId = "trace-1",
            OperationId = "operation-1",
            PrivacyMode = VisionPrivacyMode.CloudAllowed,
            ChannelHint = ChannelKind.Slack,
            Locale = "en-US",
            Count = 3,
            NewestSpeaker = ConversationSpeakerRole.Counterpart,
            Messages =
            [
                new ObservedMessage
                {
                    Index = 4,
                    Kind = ObservedMessageKind.Text,
                    SpeakerRole = ConversationSpeakerRole.Counterpart,
                    SpeakerName = "Ana",
                    Text = "lunch?",
                    Evidence = [ObservationEvidence.SenderLabel],
                    Quality = ObservedMessageQuality.Medium
                }
            ]
        };

        Assert.Equal("Ana", Json.RoundTrip(request).Messages[0].SpeakerName);
    }

    [Fact]
    public void ResultsWithAnotherSchemaVersionAreRefusedWhenRead()
    {
        // Versions above and below 1 are both refused, each with ArgumentOutOfRangeException
        // during deserialization.
        Assert.Throws<ArgumentOutOfRangeException>(() => JsonSerializer.Deserialize<DraftCandidates>(
            """{"SchemaVersion":2,"Provider":"p","Model":"m","Candidates":[]}"""));
        Assert.Throws<ArgumentOutOfRangeException>(() => JsonSerializer.Deserialize<BilingualBrief>(
            """{"SchemaVersion":0,"Provider":"p","Model":"m","Summary":"s","Items":[]}"""));
    }
}

public sealed class SpeechRecognitionTests
{
    /// <summary>
    /// A minimal start request that sets every member the tests need but omits Hints and
    /// PreferredProvider.
    /// </summary>
    private const string Start =
        """{"TraceId":"t","OperationId":"o","ConsentReceiptId":"c","Locale":"en-US","Profile":0,"PrivacyMode":0,"Encoding":"pcm16","SampleRate":16000,"Channels":1,"MaxDurationMs":60000}""";

    [Fact]
    public void AbsentHintsReadAsEmpty()
    {
        var session = JsonSerializer.Deserialize<StartAsrSession>(Start)!;

        // Absent hints read as an empty list, not null, while an absent preferred provider stays
        // null.
        Assert.Empty(session.Hints);
        Assert.Null(session.PreferredProvider);
    }

    [Fact]
    public void MissingRequiredMemberIsRefused()
    {
        // The removed text includes its comma, so the JSON stays valid and the only fault is the
        // missing SampleRate, which the serializer reports as JsonException.
        Assert.Throws<JsonException>(() => JsonSerializer.Deserialize<StartAsrSession>(
            Start.Replace("\"SampleRate\":16000,", "")));
    }
}

public sealed class EnvelopeTests
{
    [Fact]
    public void ResponseWithProtocolErrorRoundTrips()
    {
        // An envelope that carries only an error, with the retryable flag set.
        var response = new ResponseEnvelope<InsertResult>
        {
            ProtocolVersion = 1,
            RequestId = Guid.NewGuid(),
            TraceId = Guid.NewGuid(),
            Error = new ProtocolError { Code = "target-changed", Message = "The target moved.", Retryable = true }
        };

        // The read copy is also compared to the original with record equality, besides the JSON
        // check.
        Assert.Equal(response, Json.RoundTrip(response));
    }
}
