/*
 * Describes the focused input target. The init accessors check single values, and Validate checks
 * rules that span fields. The JSON hooks run Validate after deserializing and before serializing,
 * so inconsistent targets fail in both directions.
 */
using System.Text.Json.Serialization;

namespace Reply.Windows.Contracts;

public sealed record FocusTarget : IJsonOnDeserialized, IJsonOnSerializing
{
    private IReadOnlyList<TextNormalizationKind> draftNormalizations = Array.Empty<TextNormalizationKind>();

    private long targetGeneration;

    public required FocusTargetKind Kind { get; init; }

    public required bool Editable { get; init; }

    public string? CurrentDraft { get; init; }

    public required IReadOnlyList<TextNormalizationKind> DraftNormalizations
    {
        get => draftNormalizations;
        init
        {
            ArgumentNullException.ThrowIfNull(value);
            // The value is copied to an array, so later edits to the caller's list leave the
            // stored value unchanged.
            var normalized = value.ToArray();
            // Canonical means no Unknown entries, no repeats, and ascending enum order; a reversed
            // or repeated list throws.
            if (normalized.Any(kind => kind == TextNormalizationKind.Unknown)
                || normalized.Distinct().Count() != normalized.Length
                || !normalized.SequenceEqual(normalized.OrderBy(kind => (int)kind)))
            {
                throw new ArgumentException(
                    "Draft normalizations must be known, unique, and in canonical order.",
                    nameof(value));
            }

            draftNormalizations = Array.AsReadOnly(normalized);
        }
    }

    public TextSelection? Selection { get; init; }

    public PhysicalScreenRect? ScreenRect { get; init; }

    public required long TargetGeneration
    {
        get => targetGeneration;
        init
        {
            // Generations start at 1, so zero or a negative value throws.
            ArgumentOutOfRangeException.ThrowIfLessThan(value, 1L);
            targetGeneration = value;
        }
    }

    public void Validate()
    {
        if (CurrentDraft is null)
        {
            // Without a draft there is nothing to select or normalize, so both must be absent.
            if (Selection is not null || DraftNormalizations.Count > 0)
            {
                throw new ArgumentException("Selection and draft normalizations require a current draft.");
            }

            return;
        }

        // Drafts must use LF only, so any carriage return, including CRLF pairs, is rejected.
        if (CurrentDraft.Contains('\r'))
        {
            throw new ArgumentException("Current draft must use LF line endings.");
        }

        Selection?.ValidateAgainst(CurrentDraft);
    }

    void IJsonOnDeserialized.OnDeserialized() => Validate();

    void IJsonOnSerializing.OnSerializing() => Validate();
}
