/*
 * Represents one observed conversation as an immutable record whose values are set only through
 * object initializers. Each init accessor writes a private field. Most store the value as given.
 * SchemaVersion and QualityScore throw ArgumentOutOfRangeException for out-of-range input.
 * RejectionReason and Warnings store whatever StableContractCode returns for the input. Because
 * the checks sit in init accessors, they run at construction and again for any property set in a
 * with expression.
 */
namespace Reply.Windows.Contracts;

public sealed record ConversationObservation
{
    private readonly string traceId;
    private readonly string operationId;
    private readonly string provider;
    private readonly string model;
    private readonly string promptVersion;
    private readonly string screenshotHash;
    private readonly string? conversationTitle;
    private readonly IReadOnlyList<ObservedMessage> messages;
    private readonly ConversationSpeakerRole? newestSpeaker;
    private readonly CaptureImageRect? composerRect;
    private readonly bool usable;

    private int schemaVersion;
    private double qualityScore;
    private string? rejectionReason;
    /// <summary>
    /// Starts as an empty array, but Warnings is required, so an initializer always replaces it
    /// with the list that StableContractCode returns.
    /// </summary>
    private IReadOnlyList<string> warnings = Array.Empty<string>();

    public required int SchemaVersion
    {
        get => schemaVersion;
        init
        {
            // Only ContractVersions.V1 passes. For example, 1 is stored, while 0 or 2 throws
            // before the field is written.
            if (value != ContractVersions.V1)
            {
                throw new ArgumentOutOfRangeException(
                    nameof(value),
                    value,
                    "Only ConversationObservation schema version 1 is supported.");
            }

            schemaVersion = value;
        }
    }

    public required string TraceId
    {
        get => traceId;
        init => traceId = value;
    }

    public required string OperationId
    {
        get => operationId;
        init => operationId = value;
    }

    public required string Provider
    {
        get => provider;
        init => provider = value;
    }

    public required string Model
    {
        get => model;
        init => model = value;
    }

    public required string PromptVersion
    {
        get => promptVersion;
        init => promptVersion = value;
    }

    public required string ScreenshotHash
    {
        get => screenshotHash;
        init => screenshotHash = value;
    }

    public string? ConversationTitle
    {
        get => conversationTitle;
        init => conversationTitle = value;
    }

    public required IReadOnlyList<ObservedMessage> Messages
    {
        get => messages;
        init => messages = value;
    }

    public ConversationSpeakerRole? NewestSpeaker
    {
        get => newestSpeaker;
        init => newestSpeaker = value;
    }

    public CaptureImageRect? ComposerRect
    {
        get => composerRect;
        init => composerRect = value;
    }

    public required bool Usable
    {
        get => usable;
        init => usable = value;
    }

    public required double QualityScore
    {
        get => qualityScore;
        init
        {
            // double.IsFinite is needed because NaN fails both comparisons and would otherwise
            // pass the range pattern. Both bounds are inclusive, so 0, 0.75 and 1 are stored,
            // while 1.2, -0.1 or infinity throws.
            if (!double.IsFinite(value) || value is < 0 or > 1)
            {
                throw new ArgumentOutOfRangeException(
                    nameof(value),
                    value,
                    "Quality score must be finite and between 0 and 1.");
            }

            qualityScore = value;
        }
    }

    public string? RejectionReason
    {
        get => rejectionReason;
        // The field keeps the return value of StableContractCode.ValidateOptional, which may
        // differ from the raw input string.
        init => rejectionReason = StableContractCode.ValidateOptional(value, nameof(value));
    }

    public required IReadOnlyList<string> Warnings
    {
        get => warnings;
        init => warnings = StableContractCode.ValidateList(value, nameof(value));
    }
}
