/*
 * Carries a request to insert text, bound to an operation, lease, snapshot, target generation and
 * expected draft hash. System.Text.Json calls Validate after reading the record and before writing
 * it, so an invalid request fails during serialization in either direction. Validate throws
 * ArgumentException, or ArgumentOutOfRangeException for the generation, naming the first bad
 * field.
 */
using System;
using System.Text.Json.Serialization;

namespace Reply.Windows.Contracts;

public sealed record InsertTextRequest : IJsonOnDeserialized, IJsonOnSerializing
{
    public required Guid OperationId { get; init; }
    public required Guid LeaseId { get; init; }
    public required Guid ExpectedSnapshotId { get; init; }
    public required long ExpectedTargetGeneration { get; init; }
    public required string ExpectedDraftHash { get; init; }
    public required string Text { get; init; }
    public required InsertMode Mode { get; init; }

    /// <summary>
    /// Checks run in declaration order and stop at the first failure; Text is never checked, so an
    /// empty string passes.
    /// </summary>
    public void Validate()
    {
        if (OperationId == Guid.Empty)
        {
            throw new ArgumentException("Operation id cannot be empty.", nameof(OperationId));
        }

        if (LeaseId == Guid.Empty)
        {
            throw new ArgumentException("Lease id cannot be empty.", nameof(LeaseId));
        }

        if (ExpectedSnapshotId == Guid.Empty)
        {
            throw new ArgumentException("Expected snapshot id cannot be empty.", nameof(ExpectedSnapshotId));
        }

        // Zero or any negative generation throws; 1 is the lowest accepted value.
        ArgumentOutOfRangeException.ThrowIfLessThan(ExpectedTargetGeneration, 1);

        if (!IsSha256Fingerprint(ExpectedDraftHash))
        {
            throw new ArgumentException(
                "Expected draft hash must be a lowercase sha256 fingerprint.",
                nameof(ExpectedDraftHash));
        }

        if (Mode is InsertMode.Unknown)
        {
            throw new ArgumentException("Insert mode must be explicit.", nameof(Mode));
        }
    }

    /// <summary>
    /// Runs once the deserializer has filled every property, so a malformed payload surfaces as the
    /// validation exception.
    /// </summary>
    void IJsonOnDeserialized.OnDeserialized() => Validate();

    /// <summary>
    /// Validating before writing means an invalid request cannot be serialized.
    /// </summary>
    void IJsonOnSerializing.OnSerializing() => Validate();

    private static bool IsSha256Fingerprint(string value)
    {
        // The accepted form is this prefix plus 64 lowercase hex digits, 71 characters in all.
        // Uppercase digits, a missing prefix or a null read from JSON fail.
        const string prefix = "sha256:";

        if (value is null || !value.StartsWith(prefix, StringComparison.Ordinal) || value.Length != prefix.Length + 64)
        {
            return false;
        }

        // The length test above has already fixed this span at exactly 64 characters, so only the
        // character range remains to be checked.
        var digest = value.AsSpan(prefix.Length);
        foreach (var character in digest)
        {
            if (character is not ((>= '0' and <= '9') or (>= 'a' and <= 'f')))
            {
                return false;
            }
        }

        return true;
    }
}
