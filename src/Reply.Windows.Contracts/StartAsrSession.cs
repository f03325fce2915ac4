/*
 * Immutable message shapes for a speech-recognition session: a start request, per-frame audio
 * metadata, recognized text segments, errors, end-of-input and cancel controls, and a started
 * event. Each is a sealed record with init-only properties, so values are fixed once built, and
 * the compiler rejects any object initializer that omits a required member. Records compare by
 * value, so two messages with equal properties are equal.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Reply.Windows.Contracts;

public sealed record StartAsrSession
{
    public required string TraceId { get; init; }
    public required string OperationId { get; init; }
    public required string ConsentReceiptId { get; init; }
    public required string Locale { get; init; }
    public required AsrProfile Profile { get; init; }
    public required AsrPrivacyMode PrivacyMode { get; init; }
    public required string Encoding { get; init; }
    public required int SampleRate { get; init; }
    public required int Channels { get; init; }
    public required int MaxDurationMs { get; init; }
    /// <summary>
    /// Defaults to an empty array when the initializer omits it, so readers get an empty list
    /// rather than null in that case.
    /// </summary>
    public IReadOnlyList<string> Hints { get; init; } = Array.Empty<string>();
    /// <summary>
    /// Null means the request states no provider preference.
    /// </summary>
    public AsrProvider? PreferredProvider { get; init; }
}

public sealed record AsrAudioFrame
{
    public required string SessionId { get; init; }
    public required string AttemptId { get; init; }
    public required int Sequence { get; init; }
    public required long CapturedAtMs { get; init; }
}

public sealed record AsrSegment
{
    public required string Text { get; init; }
    /// <summary>
    /// Timing and confidence are optional; null means the value was not supplied.
    /// </summary>
    public int? StartMs { get; init; }
    public int? EndMs { get; init; }
    public double? Confidence { get; init; }
}

public sealed record MediaError
{
    public required string Code { get; init; }
    public required string Message { get; init; }
    public required bool Retryable { get; init; }
}

public sealed record AsrEndInputControl
{
    public required AsrControlKind Type { get; init; }
    public required string SessionId { get; init; }
    public required int LastSequence { get; init; }
}

public sealed record AsrCancelControl
{
    public required AsrControlKind Type { get; init; }
    public required string SessionId { get; init; }
    public required string Reason { get; init; }
}

public sealed record AsrStartedEvent
{
    public required AsrEventKind Type { get; init; }
    public required string Provider { get; init; }
    public required string SessionId { get; init; }
    public required string AttemptId { get; init; }
}
