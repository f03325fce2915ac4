/*
 * Holds the schema version that contract records accept on initialization.
 */
namespace Reply.Windows.Contracts;

public static class ContractVersions
{
    public const int V1 = 1;
}
