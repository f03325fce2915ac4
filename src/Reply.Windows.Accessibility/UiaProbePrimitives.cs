/*
 * Holds a probe error record, a reader for a process's package family name, and Win32 declarations
 * for processes and windows. The reader opens the process with limited query rights and calls
 * GetPackageFamilyName twice. The first call sizes the buffer and the second fills it. Every
 * unexpected status or length yields null instead of an exception, so unpackaged or inaccessible
 * processes look the same to callers.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace Reply.Windows.Accessibility;

public sealed record UiaProbeError
{
    public required string Code { get; init; }
    public required string Message { get; init; }
    public required bool Retryable { get; init; }
    public string? ExceptionType { get; init; }
}

internal static class ProcessPackageIdentityReader
{
    private const int ErrorSuccess = 0;
    private const int ErrorInsufficientBuffer = 122;
    private const int AppModelErrorNoPackage = 15_700;
    /// <summary>
    /// Upper bound on the reported length in characters, terminator included; anything larger is
    /// rejected rather than allocated.
    /// </summary>
    private const int MaximumPackageFamilyNameLength = 256;

    internal static string? TryReadPackageFamilyName(int processId)
    {
        if (processId <= 0)
        {
            return null;
        }

        // The using declaration releases the handle on every return path below.
        using var processHandle = NativeMethods.OpenProcess(
            NativeMethods.PROCESS_QUERY_LIMITED_INFORMATION,
            inheritHandle: false,
            processId);
        if (processHandle.IsInvalid)
        {
            return null;
        }

        var length = 0U;
        // A null buffer with length 0 asks only for the needed size; a packaged process is
        // expected to answer ErrorInsufficientBuffer with length set.
        var result = NativeMethods.GetPackageFamilyName(processHandle, ref length, null);
        if (result == AppModelErrorNoPackage)
        {
            return null;
        }

        // Accepts lengths 2 through 256; a length of 1 could hold no more than a terminator, so it
        // is treated as empty.
        if (result != ErrorInsufficientBuffer
            || length is <= 1 or > MaximumPackageFamilyNameLength)
        {
            return null;
        }

        var buffer = new char[length];
        result = NativeMethods.GetPackageFamilyName(processHandle, ref length, buffer);
        // Rechecks status and length because the second call writes length again.
        if (result != ErrorSuccess
            || length is <= 1 or > MaximumPackageFamilyNameLength)
        {
            return null;
        }

        // Drops one trailing terminator if present: length 20 with '\0' at index 19 gives 19
        // characters. The checked cast cannot overflow since length is at most 256.
        var chars = buffer[length - 1] == '\0' ? length - 1U : length;
        return chars == 0 ? null : new string(buffer, 0, checked((int)chars));
    }
}

[SupportedOSPlatform("windows")]
internal static class NativeMethods
{
    internal const uint PROCESS_QUERY_LIMITED_INFORMATION = 0x1000;
    internal const uint GA_ROOT = 2;
    internal const int GWL_EXSTYLE = -20;
    internal const int WS_EX_TOOLWINDOW = 0x80;
    internal const int WS_EX_APPWINDOW = 0x40000;

    [DllImport("kernel32.dll")]
    internal static extern SafeProcessHandle OpenProcess(uint desiredAccess, bool inheritHandle, int processId);

    /// <summary>
    /// Returns a Win32 error code rather than setting the last error.
    /// </summary>
    [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
    internal static extern int GetPackageFamilyName(
        SafeProcessHandle process,
        ref uint packageFamilyNameLength,
        [Out] char[]? packageFamilyName);

    [DllImport("user32.dll")]
    internal static extern nint GetForegroundWindow();

    [DllImport("user32.dll")]
    internal static extern nint GetAncestor(nint window, uint flags);

    [DllImport("user32.dll")]
    internal static extern bool IsWindowVisible(nint window);

    /// <summary>
    /// With index GWL_EXSTYLE (-20) this returns the extended style bits, where WS_EX_TOOLWINDOW
    /// and WS_EX_APPWINDOW are single flags.
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "GetWindowLongW")]
    internal static extern int GetWindowLong(nint window, int index);

    [DllImport("user32.dll", EntryPoint = "GetWindowTextLengthW")]
    internal static extern int GetWindowTextLength(nint window);

    [DllImport("user32.dll", EntryPoint = "GetWindowTextW", CharSet = CharSet.Unicode)]
    internal static extern int GetWindowText(nint window, [Out] char[] text, int maxCount);

    [DllImport("user32.dll", EntryPoint = "GetClassNameW", CharSet = CharSet.Unicode)]
    internal static extern int GetClassName(nint window, [Out] char[] className, int maxCount);
}
