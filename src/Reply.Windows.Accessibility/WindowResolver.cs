using System.ComponentModel;
using System.Diagnostics;
using Reply.Windows.Contracts;
using UIA = System.Windows.Automation;

namespace Reply.Windows.Accessibility;

internal static class WindowResolver
{
    /// <summary>
    /// Window class names are at most 256 characters.
    /// </summary>
    private const int MaximumClassNameLength = 256;

    /// <summary>
    /// Runs on the UI Automation worker. Returns null when there is no top-level window to read or
    /// it is not eligible.
    /// </summary>
    internal static ResolvedWindow? Resolve(UiaProbeRequest request, DateTimeOffset observedAt)
    {
        nint foreground = NativeMethods.GetForegroundWindow();
        nint handle = request.WindowHandle is long requested ? (nint)requested : foreground;
        // Only a top-level window matches: a child window, or a handle that no longer names a
        // window, is not a target.
        if (handle == 0 || NativeMethods.GetAncestor(handle, NativeMethods.GA_ROOT) != handle)
        {
            return null;
        }

        UIA.AutomationElement root = UIA.AutomationElement.FromHandle(handle);
        UIA.AutomationElement.AutomationElementInformation current = root.Current;
        System.Windows.Rect bounds = current.BoundingRectangle;
        int extendedStyle = NativeMethods.GetWindowLong(handle, NativeMethods.GWL_EXSTYLE);
        WindowCandidate candidate = new()
        {
            WindowHandle = handle,
            ProcessId = current.ProcessId,
            IsVisible = NativeMethods.IsWindowVisible(handle),
            IsToolWindow = (extendedStyle & NativeMethods.WS_EX_TOOLWINDOW) != 0,
            IsAppWindow = (extendedStyle & NativeMethods.WS_EX_APPWINDOW) != 0,
            Width = bounds.Width,
            Height = bounds.Height,
            WindowTitle = ReadWindowText(handle),
            NativeClassName = ReadClassName(handle),
            AutomationId = current.AutomationId,
            AutomationName = current.Name,
            AutomationControlType = UiaTreeReader.ControlTypeName(current.ControlType)
        };

        if (!IsEligible(candidate))
        {
            return null;
        }

        return new ResolvedWindow
        {
            Candidate = candidate,
            Root = root,
            Bounds = UiaTreeReader.ToScreenRect(bounds)!,
            ProcessStartedAt = ReadProcessStartedAt(candidate.ProcessId),
            IsForeground = handle == foreground
        };
    }

    /// <summary>
    /// A window is eligible when it is visible, has a size, and is not a tool window unless it is
    /// also marked as an app window. An empty UI Automation rectangle has negative infinite size.
    /// </summary>
    internal static bool IsEligible(WindowCandidate candidate)
    {
        return candidate.IsVisible
            && candidate.Width > 0
            && candidate.Height > 0
            && (!candidate.IsToolWindow || candidate.IsAppWindow);
    }

    private static string ReadWindowText(nint handle)
    {
        var buffer = new char[NativeMethods.GetWindowTextLength(handle) + 1];
        return new string(buffer, 0, NativeMethods.GetWindowText(handle, buffer, buffer.Length));
    }

    private static string ReadClassName(nint handle)
    {
        var buffer = new char[MaximumClassNameLength + 1];
        return new string(buffer, 0, NativeMethods.GetClassName(handle, buffer, buffer.Length));
    }

    /// <summary>
    /// Null when the process has exited or its start time cannot be read, for example because
    /// access is denied.
    /// </summary>
    private static DateTimeOffset? ReadProcessStartedAt(int processId)
    {
        try
        {
            using var process = Process.GetProcessById(processId);
            return new DateTimeOffset(process.StartTime);
        }
        catch (Exception exception) when (exception is ArgumentException or InvalidOperationException or Win32Exception)
        {
            return null;
        }
    }
}
