/*
 * Defines enumerations for inserting text into an editor: the surface, focus target, insert mode
 * and text normalization, plus the status, method and verification of the outcome. The first four
 * begin with Unknown, so their default value is Unknown.
 */
namespace Reply.Windows.Contracts;

public enum ApplicationSurfaceKind
{
    Unknown,
    DesktopApp,
    BrowserTab,
    EmbeddedWebView
}

public enum FocusTargetKind
{
    Unknown,
    MessageComposer,
    EmailComposer,
    TextInput
}

public enum InsertMode
{
    Unknown,
    InsertAtCaret,
    ReplaceSelection,
    ReplaceDraft
}

public enum TextNormalizationKind
{
    Unknown,
    LineEndingsToLf,
    StructuralTrailingNewlineRemoved
}

public enum InsertStatus
{
    Inserted,
    TargetChanged,
    TargetUnavailable,
    PermissionDenied,
    Unsupported,
    Failed
}

public enum InsertMethod
{
    NativeAccessibility,
    ClipboardPaste,
    SimulatedInput
}

public enum InsertVerification
{
    Confirmed,
    BestEffort,
    Unverified
}
