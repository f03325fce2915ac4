/*
 * Top-level capture record that bundles ids, capture time, source application, focused target,
 * optional conversation and acquisition summary. Its Version init accessor accepts only
 * ContractVersions.V1.
 */
using System.Text.Json.Serialization;

namespace Reply.Windows.Contracts;

public sealed record FocusSnapshot
{
    private int version;

    public required int Version
    {
        get => version;
        init
        {
            // Any other version throws, both when an object is constructed and when JSON is
            // deserialized into it.
            if (value != ContractVersions.V1)
            {
                throw new ArgumentOutOfRangeException(
                    nameof(value),
                    value,
                    $"Only FocusSnapshot contract version {ContractVersions.V1} is supported.");
            }

            version = value;
        }
    }

    public required Guid SnapshotId { get; init; }

    public required Guid TraceId { get; init; }

    public required DateTimeOffset CapturedAt { get; init; }

    public required ApplicationIdentity Source { get; init; }

    public required FocusTarget Target { get; init; }

    public ConversationSnapshot? Conversation { get; init; }

    public required AcquisitionSummary Acquisition { get; init; }
}
