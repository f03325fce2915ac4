/*
 * Immutable record identifying the source application: platform, id, display name, optional
 * version, surface kind and a channel hint.
 */
namespace Reply.Windows.Contracts;

public sealed record ApplicationIdentity
{
    public required PlatformKind Platform { get; init; }

    public required string ApplicationId { get; init; }

    public required string ApplicationName { get; init; }

    public string? ApplicationVersion { get; init; }

    public required ApplicationSurfaceKind SurfaceKind { get; init; }

    public required ChannelKind ChannelHint { get; init; }
}
