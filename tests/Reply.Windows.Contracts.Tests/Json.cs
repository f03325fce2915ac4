using System.Text.Json;

namespace Reply.Windows.Contracts.Tests;

internal static class Json
{
    /// <summary>
    /// Lists compare by reference in record equality, so a round trip is checked by writing the
    /// read copy again.
    /// </summary>
    internal static T RoundTrip<T>(T value)
    {
        var json = JsonSerializer.Serialize(value);
        var read = JsonSerializer.Deserialize<T>(json)!;
        Assert.Equal(json, JsonSerializer.Serialize(read));
        return read;
    }
}
