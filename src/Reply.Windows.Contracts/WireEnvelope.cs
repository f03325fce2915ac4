/*
 * Defines the wire messages: a hello carrying protocol version, client identity and capabilities,
 * and generic request and response envelopes that wrap a typed payload with version, request id
 * and trace id.
 */
using System;
using System.Collections.Generic;

namespace Reply.Windows.Contracts;

public sealed record ProtocolHello
{
    public required int ProtocolVersion { get; init; }
    public required string ClientName { get; init; }
    public required string ClientVersion { get; init; }
    /// <summary>
    /// Defaults to an empty list, so a hello that omits capabilities still has a non-null list.
    /// </summary>
    public IReadOnlyList<string> Capabilities { get; init; } = [];
}

public sealed record RequestEnvelope<TPayload>
{
    public required int ProtocolVersion { get; init; }
    public required Guid RequestId { get; init; }
    public required Guid TraceId { get; init; }
    public Guid? OperationId { get; init; }
    public required DateTimeOffset Deadline { get; init; }
    public required TPayload Payload { get; init; }
}

public sealed record ResponseEnvelope<TPayload>
{
    public required int ProtocolVersion { get; init; }
    public required Guid RequestId { get; init; }
    public required Guid TraceId { get; init; }
    /// <summary>
    /// Payload and Error are both optional, and nothing here requires exactly one of them to be
    /// set.
    /// </summary>
    public TPayload? Payload { get; init; }
    public ProtocolError? Error { get; init; }
}

public sealed record ProtocolError
{
    public required string Code { get; init; }
    public required string Message { get; init; }
    public required bool Retryable { get; init; }
}
