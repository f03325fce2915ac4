/*
 * Checks strings against the stable-code pattern and hands them back unchanged, so a caller can
 * validate inside an assignment; a bad value throws ArgumentException naming the caller's
 * parameter.
 */
using System.Text.RegularExpressions;

namespace Reply.Windows.Contracts;

/// <summary>
/// A stable code such as "uia-timeout": lowercase ASCII letters and digits, in words joined by
/// single hyphens.
/// </summary>
public static partial class StableContractCode
{
    /// <summary>
    /// Null is accepted and returned as is; only a non-null value must match.
    /// </summary>
    public static string? ValidateOptional(string? value, string parameterName)
    {
        if (value is not null && !IsValid(value))
        {
            throw new ArgumentException("Value must be a stable contract code.", parameterName);
        }

        return value;
    }

    /// <summary>
    /// A null list throws ArgumentNullException, while a null item fails IsValid and throws
    /// ArgumentException.
    /// </summary>
    public static IReadOnlyList<string> ValidateList(IReadOnlyList<string> value, string parameterName)
    {
        ArgumentNullException.ThrowIfNull(value, parameterName);
        if (!value.All(IsValid))
        {
            throw new ArgumentException("Every item must be a stable contract code.", parameterName);
        }

        return value;
    }

    private static bool IsValid(string? value) => value is not null && Pattern().IsMatch(value);

    /// <summary>
    /// \z is used rather than $, because $ would also match before a final line feed and accept
    /// "uia-timeout\n".
    /// </summary>
    [GeneratedRegex(@"^[a-z0-9]+(?:-[a-z0-9]+)*\z", RegexOptions.CultureInvariant)]
    private static partial Regex Pattern();
}
