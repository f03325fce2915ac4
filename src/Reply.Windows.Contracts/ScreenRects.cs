namespace Reply.Windows.Contracts;

/// <summary>
/// A rectangle in physical screen pixels, as UI Automation reports bounds for a per-monitor aware
/// process.
/// </summary>
public sealed record PhysicalScreenRect
{
    public required int X { get; init; }

    public required int Y { get; init; }

    public required int Width { get; init; }

    public required int Height { get; init; }
}

/// <summary>
/// A rectangle in the captured image's pixels, with its origin at the image's top-left corner.
/// </summary>
public sealed record CaptureImageRect
{
    public required int X { get; init; }

    public required int Y { get; init; }

    public required int Width { get; init; }

    public required int Height { get; init; }
}
