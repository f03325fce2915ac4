/*
 * Immutable result records for the two provider requests: a bilingual brief holding a summary and
 * per-item translations with directions, and a list of draft candidates. Both carry provider and
 * model names plus a schema version whose init accessor accepts only ContractVersions.V1.
 */
namespace Reply.Windows.Contracts;

public sealed record BilingualBriefItem
{
    public required string Translation { get; init; }

    public required string Direction { get; init; }
}

public sealed record BilingualBrief
{
    public required int SchemaVersion
    {
        get;
        init
        {
            // The check runs before storing, so an object initializer passing 2 throws
            // ArgumentOutOfRangeException and no record is produced.
            if (value != ContractVersions.V1)
            {
                throw new ArgumentOutOfRangeException(nameof(value), value, "Only BilingualBrief schema version 1 is supported.");
            }

            field = value;
        }
    }

    public required string Provider { get; init; }

    public required string Model { get; init; }

    public required string Summary { get; init; }

    public required IReadOnlyList<BilingualBriefItem> Items { get; init; }
}

public sealed record DraftCandidate
{
    public required string Text { get; init; }

    public string? Tag { get; init; }

    /// <summary>
    /// Nullable, so an unset value stays distinct from an explicit false.
    /// </summary>
    public bool? NoReplyNeeded { get; init; }
}

public sealed record DraftCandidates
{
    public required int SchemaVersion
    {
        get;
        init
        {
            // Same single-version check as BilingualBrief.
            if (value != ContractVersions.V1)
            {
                throw new ArgumentOutOfRangeException(nameof(value), value, "Only DraftCandidates schema version 1 is supported.");
            }

            field = value;
        }
    }

    public required string Provider { get; init; }

    public required string Model { get; init; }

    public required IReadOnlyList<DraftCandidate> Candidates { get; init; }
}
