/*
 * Captures UI Automation state on a dedicated worker and reports every handled outcome as a result
 * record rather than an exception. ProbeAsync validates the request, hands ProbeCore to UiaWorker
 * with the budget's timeout, and turns the listed exception types into failure results through
 * Failure; ProbeCore resolves a window, reads its tree and builds the observation. A separate
 * probe finds the focused element or an ancestor whose runtime id matches a given one and asks its
 * text-edit pattern for an active composition through raw COM calls. Two static helpers normalize
 * line endings and check that a prefix and selection line up with a draft; one of them gates a
 * single package's edit control.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace Reply.Windows.Accessibility;

/// <summary>
/// Produces a bounded, read-only UI Automation observation for either an
/// explicit target or the current foreground window. Every COM operation runs
/// under the worker's deadline and no provider objects are returned.
/// </summary>
public sealed class UiaProbeService(UiaWorker? worker = null) : IDisposable
{
    /// <summary>
    /// The service owns whichever worker it holds, including one passed in: Dispose disposes it.
    /// </summary>
    private readonly UiaWorker worker = worker ?? new UiaWorker("Reply UIA worker");
    /// <summary>
    /// 0 while live and 1 after Dispose; it is an int so Interlocked.Exchange can flip it once
    /// across threads.
    /// </summary>
    private int disposed;

    /// <summary>
    /// Captures one bounded snapshot. STA execution is isolated in UiaWorker;
    /// no COM UI Automation object is returned to the caller or retained here.
    /// </summary>
    public async Task<UiaProbeResult> ProbeAsync(
        UiaProbeRequest request,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(request);

        // Budget validation and the disposed check sit outside the try, so whatever they throw
        // reaches the caller instead of becoming a failure result.
        request.Budget.Validate();
        ObjectDisposedException.ThrowIf(Volatile.Read(in disposed) != 0, this);

        // Both start before the worker is queued, so elapsed time includes any wait for the
        // worker, and ProbeCore stamps everything with this same observedAt.
        Stopwatch stopwatch = Stopwatch.StartNew();
        DateTimeOffset observedAt = DateTimeOffset.UtcNow;

        try
        {
            UiaProbeResult result = await this.worker.ExecuteAsync(
                () => ProbeCore(request, observedAt, stopwatch),
                TimeSpan.FromMilliseconds(request.Budget.TimeoutMilliseconds),
                cancellationToken).ConfigureAwait(false);

            // Replaces the elapsed time ProbeCore recorded so it also covers the return from the
            // worker thread.
            return result with { ElapsedMilliseconds = stopwatch.ElapsedMilliseconds };
        }
        catch (TimeoutException exception)
        {
            // Timeouts, cancellations and an unavailable worker are all marked not retryable, and
            // Failure's message for each says the worker must be replaced first.
            return Failure(
                UiaProbeStatus.TimedOut,
                observedAt,
                stopwatch,
                "uia-timeout",
                retryable: false,
                exception);
        }
        catch (OperationCanceledException exception)
        {
            return Failure(
                UiaProbeStatus.Cancelled,
                observedAt,
                stopwatch,
                "uia-cancelled",
                retryable: false,
                exception);
        }
        catch (UiaWorkerUnavailableException exception)
        {
            return Failure(
                UiaProbeStatus.WorkerUnavailable,
                observedAt,
                stopwatch,
                "uia-worker-unavailable",
                retryable: false,
                exception);
        }
        catch (System.Windows.Automation.ElementNotAvailableException exception)
        {
            // This clause must stay above the InvalidOperationException one, because
            // ElementNotAvailableException derives from it; an element vanishing mid-read is
            // marked retryable.
            return Failure(
                UiaProbeStatus.Failed,
                observedAt,
                stopwatch,
                "uia-element-unavailable",
                retryable: true,
                exception);
        }
        catch (COMException exception)
        {
            // Any other HRESULT failure from a provider is treated as transient.
            return Failure(
                UiaProbeStatus.Failed,
                observedAt,
                stopwatch,
                "uia-com-failure",
                retryable: true,
                exception);
        }
        catch (UnauthorizedAccessException exception)
        {
            // Access denial is the only Failed case marked not retryable.
            return Failure(
                UiaProbeStatus.Failed,
                observedAt,
                stopwatch,
                "uia-access-denied",
                retryable: false,
                exception);
        }
        catch (InvalidOperationException exception)
        {
            // Exception types not listed here are not caught and propagate to the caller.
            return Failure(
                UiaProbeStatus.Failed,
                observedAt,
                stopwatch,
                "uia-invalid-operation",
                retryable: true,
                exception);
        }
    }

    public void Dispose()
    {
        // Exchange returns the previous value, so only the first of several concurrent Dispose
        // calls disposes the worker.
        if (Interlocked.Exchange(ref this.disposed, 1) == 0)
        {
            this.worker.Dispose();
        }
    }

    /// <summary>
    /// Runs inside the worker's callback; it shares the stopwatch with ProbeAsync, which overwrites
    /// the elapsed value after a successful return.
    /// </summary>
    private static UiaProbeResult ProbeCore(
        UiaProbeRequest request,
        DateTimeOffset observedAt,
        Stopwatch stopwatch)
    {
        // A null resolution is a normal outcome rather than an exception, and it is reported as
        // TargetNotFound marked retryable.
        ResolvedWindow? resolved = WindowResolver.Resolve(request, observedAt);

        if (resolved is null)
        {
            return new UiaProbeResult
            {
                Status = UiaProbeStatus.TargetNotFound,
                ObservedAt = observedAt,
                ElapsedMilliseconds = stopwatch.ElapsedMilliseconds,
                Error = new UiaProbeError
                {
                    Code = "target-window-not-found",
                    Message = "No eligible top-level window matched the requested target.",
                    Retryable = true
                }
            };
        }

        // The tree reader gets the resolved bounds and the same observedAt, so the nodes and the
        // window share one timestamp.
        UiaTreeReadResult tree = UiaTreeReader.Read(
            resolved.Root,
            request,
            resolved.Bounds,
            observedAt);

        // FrameworkId is the one field read live from the root element here; the rest come from
        // the resolved candidate, and the title passes through UiaSensitiveText.Project with the
        // request's text flag and length cap.
        UiaWindowObservation window = new()
        {
            ProcessId = resolved.Candidate.ProcessId,
            ProcessStartedAt = resolved.ProcessStartedAt,
            WindowHandle = resolved.Candidate.WindowHandle,
            AutomationId = resolved.Candidate.AutomationId,
            ClassName = resolved.Candidate.NativeClassName,
            FrameworkId = resolved.Root.Current.FrameworkId,
            Title = UiaSensitiveText.Project(
                resolved.Candidate.WindowTitle,
                request.IncludeText,
                request.Budget.MaxTextLength),
            Bounds = resolved.Bounds,
            IsForeground = resolved.IsForeground
        };

        // On success Error stays unset, and the focused element, nodes and limitations pass
        // through from the tree read unchanged.
        return new UiaProbeResult
        {
            Status = UiaProbeStatus.Succeeded,
            ObservedAt = observedAt,
            ElapsedMilliseconds = stopwatch.ElapsedMilliseconds,
            Window = window,
            FocusedElement = tree.FocusedElement,
            Nodes = tree.Nodes,
            Limitations = tree.Limitations
        };
    }

    /// <summary>
    /// The message depends on status alone, so every Failed code shares one message; the code
    /// string and the exception's full type name carry the detail, and the exception's own message
    /// is not copied.
    /// </summary>
    private static UiaProbeResult Failure(
        UiaProbeStatus status,
        DateTimeOffset observedAt,
        Stopwatch stopwatch,
        string code,
        bool retryable,
        Exception exception)
    {
        return new UiaProbeResult
        {
            Status = status,
            ObservedAt = observedAt,
            ElapsedMilliseconds = stopwatch.ElapsedMilliseconds,
            Error = new UiaProbeError
            {
                Code = code,
                Message = status switch
                {
                    UiaProbeStatus.TimedOut =>
                        "UI Automation exceeded its deadline; replace the worker before retrying.",
                    UiaProbeStatus.Cancelled =>
                        "UI Automation was cancelled; replace the worker before retrying.",
                    UiaProbeStatus.WorkerUnavailable =>
                        "The UI Automation worker is unavailable and must be replaced.",
                    _ =>
                        "UI Automation could not produce a reliable observation."
                },
                Retryable = retryable,
                ExceptionType = exception.GetType().FullName
            }
        };
    }
}

/// <summary>
/// Reports whether the element with a given runtime id has an active text-edit composition,
/// returning Unknown with an error code instead of throwing for COM, cast, type-load and
/// null-reference failures.
/// </summary>
internal sealed class UiaTextEditCompositionProbe : ITextEditCompositionProbe
{
    /// <summary>
    /// Class id used to create the automation object through COM activation.
    /// </summary>
    private static readonly Guid AutomationClassId =
        new("E22AD333-B25F-460C-83D0-0581107395C9");
    /// <summary>
    /// Interface id queried on the pattern object before its vtable is read.
    /// </summary>
    private static readonly Guid TextEditPatternInterfaceId =
        new("17E21576-996C-4870-99D9-BFF323380C06");
    /// <summary>
    /// Pattern id passed to GetCurrentPattern.
    /// </summary>
    private const int TextEditPatternId = 10032;
    /// <summary>
    /// Index of the method pointer read from the text-edit pattern's vtable; in a 64-bit process
    /// the byte offset is 9 × 8 = 72.
    /// </summary>
    private const int GetActiveCompositionVtableSlot = 9;
    /// <summary>
    /// The HRESULT that makes a GetCurrentPattern failure count as Unsupported rather than Unknown;
    /// unchecked lets the high-bit hex literal fit an int.
    /// </summary>
    private const int UiaErrorNotSupported = unchecked((int)0x80040200);

    /// <summary>
    /// self is the interface pointer, range receives an owned pointer or zero, and the return value
    /// is an HRESULT.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Winapi)]
    private delegate int GetActiveCompositionDelegate(
        nint self,
        out nint range);

    public TextEditCompositionResult Detect(IReadOnlyList<int> runtimeId)
    {
        ArgumentNullException.ThrowIfNull(runtimeId);

        // An empty id can never match, so the walk is skipped.
        if (runtimeId.Count == 0)
        {
            return Result(TextEditCompositionState.Unknown, "text-edit-runtime-id-empty");
        }

        object? automationObject = null;
        IUIAutomationTreeWalker? walker = null;
        IUIAutomationElement? element = null;
        object? patternObject = null;
        // phase is updated before each COM step so the catch blocks can name the failing step,
        // e.g. text-edit-com-failure-runtime-id.
        var phase = "create-automation";

        try
        {
            Type automationType =
                Type.GetTypeFromCLSID(AutomationClassId, throwOnError: true)!;
            automationObject = Activator.CreateInstance(automationType);

            // A null or wrongly typed activation result gives Unknown, and finally still releases
            // the object.
            if (automationObject is not IUIAutomation automation)
            {
                return Result(
                    TextEditCompositionState.Unknown,
                    "text-edit-automation-unavailable");
            }

            phase = "focused-element";
            element = automation.GetFocusedElement();
            phase = "control-view-walker";
            walker = automation.GetControlViewWalker();

            // Walks from the focused element up through control-view parents for at most 40
            // levels, stopping early when there is no parent; a target three levels above focus
            // matches on the fourth iteration.
            for (var depth = 0; depth < 40 && element is not null; depth++)
            {
                phase = "runtime-id";
                // A match needs equal length and equal entries in order, as RuntimeIdsEqual
                // checks.
                if (RuntimeIdsEqual(element.GetRuntimeId(), runtimeId))
                {
                    phase = "current-pattern";
                    try
                    {
                        patternObject =
                            element.GetCurrentPattern(TextEditPatternId);
                    }
                    catch (COMException exception)
                        when (exception.HResult == UiaErrorNotSupported)
                    {
                        // Only this one HRESULT means unsupported; any other COMException falls to
                        // the outer catch as Unknown.
                        return Result(TextEditCompositionState.Unsupported);
                    }

                    // A null pattern without an error is also treated as unsupported.
                    if (patternObject is null)
                    {
                        return Result(TextEditCompositionState.Unsupported);
                    }

                    phase = "active-composition";
                    // patternObject is assigned before this call, so finally releases it even if
                    // HasActiveComposition throws.
                    return Result(
                        HasActiveComposition(patternObject)
                            ? TextEditCompositionState.Active
                            : TextEditCompositionState.Inactive);
                }

                phase = "parent-element";
                // The parent is fetched before the child is released, and element is reassigned
                // right after, so finally only releases the element still held.
                IUIAutomationElement? parent = walker.GetParentElement(element);
                ReleaseComObject(element);
                element = parent;
            }

            // Reached when neither the focused element nor any of its first 40 ancestors carries
            // the id.
            return Result(
                TextEditCompositionState.Unknown,
                "text-edit-runtime-id-not-found");
        }
        catch (COMException)
        {
            return Result(
                TextEditCompositionState.Unknown,
                $"text-edit-com-failure-{phase}");
        }
        catch (InvalidCastException)
        {
            return Result(
                TextEditCompositionState.Unknown,
                $"text-edit-invalid-cast-{phase}");
        }
        catch (TypeLoadException)
        {
            return Result(
                TextEditCompositionState.Unknown,
                $"text-edit-type-load-{phase}");
        }
        catch (NullReferenceException)
        {
            return Result(
                TextEditCompositionState.Unknown,
                $"text-edit-null-reference-{phase}");
        }
        finally
        {
            // Releases run from the most recently obtained object back to the factory;
            // ReleaseComObject skips null and non-COM values.
            ReleaseComObject(patternObject);
            ReleaseComObject(element);
            ReleaseComObject(walker);
            ReleaseComObject(automationObject);
        }
    }

    /// <summary>
    /// Calls the pattern's active-composition method through its vtable because the pattern is held
    /// only as an untyped object. Each pointer obtained is owned and released in finally, and any
    /// non-zero range counts as active.
    /// </summary>
    private static bool HasActiveComposition(object patternObject)
    {
        nint patternUnknown = nint.Zero;
        nint textEditPattern = nint.Zero;
        nint activeCompositionRange = nint.Zero;

        try
        {
            patternUnknown = Marshal.GetIUnknownForObject(patternObject);
            Marshal.ThrowExceptionForHR(Marshal.QueryInterface(
                patternUnknown,
                in TextEditPatternInterfaceId,
                out textEditPattern));

            // The first pointer-sized value of a COM interface is its vtable, and the method
            // pointer sits slot × pointer-size bytes into it.
            nint vtable = Marshal.ReadIntPtr(textEditPattern);
            nint methodAddress = Marshal.ReadIntPtr(vtable, GetActiveCompositionVtableSlot * nint.Size);
            var getActiveComposition =
                Marshal.GetDelegateForFunctionPointer<GetActiveCompositionDelegate>(methodAddress);

            int hr = getActiveComposition(textEditPattern, out activeCompositionRange);
            // A failing HRESULT is raised as a managed exception before the range is inspected.
            Marshal.ThrowExceptionForHR(hr);
            return activeCompositionRange != nint.Zero;
        }
        finally
        {
            // Releases happen in reverse order of acquisition, and zero pointers were never
            // obtained.
            if (activeCompositionRange != nint.Zero)
            {
                Marshal.Release(activeCompositionRange);
            }

            if (textEditPattern != nint.Zero)
            {
                Marshal.Release(textEditPattern);
            }

            if (patternUnknown != nint.Zero)
            {
                Marshal.Release(patternUnknown);
            }
        }
    }

    private static TextEditCompositionResult Result(
        TextEditCompositionState state,
        string? errorCode = null)
    {
        return new TextEditCompositionResult { State = state, ErrorCode = errorCode };
    }

    /// <summary>
    /// A null array from the provider never matches.
    /// </summary>
    private static bool RuntimeIdsEqual(
        int[]? actual,
        IReadOnlyList<int> expected)
    {
        if (actual is null || actual.Length != expected.Count)
        {
            return false;
        }

        for (var index = 0; index < actual.Length; index++)
        {
            if (actual[index] != expected[index])
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Decrements the runtime callable wrapper's count only for COM objects; null and managed
    /// values are ignored.
    /// </summary>
    private static void ReleaseComObject(object? value)
    {
        if (value is not null && Marshal.IsComObject(value))
        {
            Marshal.ReleaseComObject(value);
        }
    }

    /// <summary>
    /// The placeholder methods keep GetFocusedElement and GetControlViewWalker at their vtable
    /// positions, so the member order must not change; nothing after GetControlViewWalker is
    /// declared.
    /// </summary>
    [ComImport]
    [Guid("30CBE57D-D9D0-452A-AB13-7AC5AC4825EE")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    private interface IUIAutomation
    {
        void CompareElementsSlot();
        void CompareRuntimeIdsSlot();
        void GetRootElementSlot();
        void ElementFromHandleSlot();
        void ElementFromPointSlot();
        IUIAutomationElement? GetFocusedElement();
        void GetRootElementBuildCacheSlot();
        void ElementFromHandleBuildCacheSlot();
        void ElementFromPointBuildCacheSlot();
        void GetFocusedElementBuildCacheSlot();
        void CreateTreeWalkerSlot();
        IUIAutomationTreeWalker? GetControlViewWalker();
    }

    /// <summary>
    /// Placeholders hold the vtable order; GetRuntimeId marshals a SAFEARRAY of 32-bit ints to
    /// int[], and GetCurrentPattern returns the raw IUnknown as an object.
    /// </summary>
    [ComImport]
    [Guid("D22108AA-8AC5-49A5-837B-37BBB3D7591E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    private interface IUIAutomationElement
    {
        void SetFocusSlot();
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)]
        int[]? GetRuntimeId();
        void FindFirstSlot();
        void FindAllSlot();
        void FindFirstBuildCacheSlot();
        void FindAllBuildCacheSlot();
        void BuildUpdatedCacheSlot();
        void GetCurrentPropertyValueSlot();
        void GetCurrentPropertyValueExSlot();
        void GetCachedPropertyValueSlot();
        void GetCachedPropertyValueExSlot();
        void GetCurrentPatternAsSlot();
        void GetCachedPatternAsSlot();
        [return: MarshalAs(UnmanagedType.IUnknown)]
        object? GetCurrentPattern(int patternId);
    }

    /// <summary>
    /// Declares a single method, the only one Detect calls, in the first slot after IUnknown.
    /// </summary>
    [ComImport]
    [Guid("4042C624-389C-4AFC-A630-9DF854A541FC")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    private interface IUIAutomationTreeWalker
    {
        IUIAutomationElement? GetParentElement(IUIAutomationElement element);
    }
}

internal static class UiaTextProviderNormalizationPolicy
{
    /// <summary>
    /// Compared ignoring case against the caller's package family name.
    /// </summary>
    internal const string SlackStorePackageFamilyName =
        "com.tinyspeck.slackdesktop_8yrtsj140pw4g";

    /// <summary>
    /// Applies only to the Slack Store package's Edit control with a Value
    /// pattern draft. The Value draft must be writable and, after line ending
    /// normalization, match the TextPattern draft, which must equal prefix,
    /// selection and suffix. Drafts without a trailing line feed are not
    /// applicable; a non-empty selection ending at the draft's end is rejected.
    /// </summary>
    internal static SlackComposerTextPolicyDecision EvaluateSlackComposer(
        string? packageFamilyName,
        string controlType,
        bool valuePatternWritable,
        string? valuePatternDraft,
        string textPatternDraft,
        string prefix,
        string selectedText,
        string suffix)
    {
        // packageFamilyName and valuePatternDraft may be null; a null for either makes the result
        // NotApplicable.
        ArgumentNullException.ThrowIfNull(controlType);
        ArgumentNullException.ThrowIfNull(textPatternDraft);
        ArgumentNullException.ThrowIfNull(prefix);
        ArgumentNullException.ThrowIfNull(selectedText);
        ArgumentNullException.ThrowIfNull(suffix);

        // Scope is checked before writability, so a read-only control outside this package, type
        // or Value draft is NotApplicable, never Rejected.
        if (!string.Equals(
                packageFamilyName,
                SlackStorePackageFamilyName,
                StringComparison.OrdinalIgnoreCase)
            || !string.Equals(controlType, "Edit", StringComparison.Ordinal)
            || valuePatternDraft is null)
        {
            return SlackComposerTextPolicyDecision.NotApplicable;
        }

        // Inside the policy's scope a read-only Value pattern is rejected outright.
        if (!valuePatternWritable)
        {
            return SlackComposerTextPolicyDecision.Rejected;
        }

        // All five strings get the same normalization, so CRLF in one source and LF in another
        // still compare equal.
        string normalizedValueDraft =
            UiaTextSelectionNormalizer.NormalizeLineEndings(valuePatternDraft);
        string normalizedDraft =
            UiaTextSelectionNormalizer.NormalizeLineEndings(textPatternDraft);
        string normalizedPrefix =
            UiaTextSelectionNormalizer.NormalizeLineEndings(prefix);
        string normalizedSelection =
            UiaTextSelectionNormalizer.NormalizeLineEndings(selectedText);
        string normalizedSuffix =
            UiaTextSelectionNormalizer.NormalizeLineEndings(suffix);

        // Both drafts must agree and the three parts must rebuild the draft exactly; prefix "ab",
        // selection "c" and suffix "\n" rebuild "abc\n".
        if (!string.Equals(
                normalizedValueDraft,
                normalizedDraft,
                StringComparison.Ordinal)
            || !string.Equals(
                normalizedDraft,
                normalizedPrefix + normalizedSelection + normalizedSuffix,
                StringComparison.Ordinal))
        {
            return SlackComposerTextPolicyDecision.Rejected;
        }

        // Checked only after the consistency checks, so an inconsistent draft without a trailing
        // newline is Rejected, not NotApplicable.
        if (!normalizedDraft.EndsWith('\n'))
        {
            return SlackComposerTextPolicyDecision.NotApplicable;
        }

        // For draft "hi\n", prefix "h" with selection "i\n" ends at 3, the draft length, and is
        // rejected; selection "i" ends at 2 and passes, as does an empty selection at the end.
        int selectionEnd = normalizedPrefix.Length + normalizedSelection.Length;
        if (normalizedSelection.Length > 0
            && selectionEnd == normalizedDraft.Length)
        {
            return SlackComposerTextPolicyDecision.Rejected;
        }

        return SlackComposerTextPolicyDecision.Verified;
    }
}

/// <summary>
/// Normalizes CRLF and lone CR to LF, optionally removes a single trailing
/// structural newline, and rejects selections that do not match the draft.
/// </summary>
internal static class UiaTextSelectionNormalizer
{
    /// <summary>
    /// Returns null when the prefix does not start the draft or the selection does not follow it;
    /// no suffix is checked.
    /// </summary>
    internal static UiaNormalizedTextSelection? Normalize(
        string draft,
        string prefix,
        string selectedText,
        bool removeSingleStructuralTrailingNewline)
    {
        ArgumentNullException.ThrowIfNull(draft);
        ArgumentNullException.ThrowIfNull(prefix);
        ArgumentNullException.ThrowIfNull(selectedText);

        string normalizedDraft = NormalizeLineEndings(draft);
        string normalizedPrefix = NormalizeLineEndings(prefix);
        string normalizedSelectedText = NormalizeLineEndings(selectedText);

        // UIA document positions are UTF-16 text indexes, including surrogate pairs.
        int selectionStart = normalizedPrefix.Length;
        int selectionLength = normalizedSelectedText.Length;
        // The length checks come first, so the short-circuit keeps the AsSpan slice below from
        // throwing; all comparisons are ordinal.
        if (selectionStart > normalizedDraft.Length
            || selectionLength > normalizedDraft.Length - selectionStart
            || !normalizedDraft.AsSpan().StartsWith(normalizedPrefix, StringComparison.Ordinal)
            || !normalizedDraft
                .AsSpan(selectionStart, selectionLength)
                .SequenceEqual(normalizedSelectedText))
        {
            return null;
        }

        // Only one trailing LF is removed and the selection is clamped to the shorter draft: for
        // "ab\n" with start 1 and length 2, the newline index is 2 and end is 3, so start stays 1,
        // length becomes min(3, 2) - 1 = 1, and the draft is "ab".
        if (removeSingleStructuralTrailingNewline && normalizedDraft.EndsWith('\n'))
        {
            int structuralNewlineIndex = normalizedDraft.Length - 1;
            int selectionEnd = selectionStart + selectionLength;
            selectionStart = Math.Min(selectionStart, structuralNewlineIndex);
            selectionLength = Math.Min(selectionEnd, structuralNewlineIndex) - selectionStart;
            normalizedDraft = normalizedDraft[..structuralNewlineIndex];
        }

        return new UiaNormalizedTextSelection
        {
            Draft = normalizedDraft,
            SelectionStart = selectionStart,
            SelectionLength = selectionLength
        };
    }

    /// <summary>
    /// CRLF is replaced first so it becomes a single LF, since replacing lone CR first would turn
    /// CRLF into two LFs; "a\r\nb\rc" becomes "a\nb\nc".
    /// </summary>
    internal static string NormalizeLineEndings(string text)
    {
        return text
            .Replace("\r\n", "\n", StringComparison.Ordinal)
            .Replace('\r', '\n');
    }
}
