/*
 * Defines enumerations for capturing a conversation target: the channel, how content was acquired,
 * message kind, evidence and quality, speaker role and platform. It also defines the privacy,
 * profile, semantics, event and control kinds for speech-recognition sessions.
 */
namespace Reply.Windows.Contracts;

public enum ChannelKind
{
    Unknown,
    Slack,
    Lark,
    Wechat,
    Gmail
}

public enum AcquisitionMethod
{
    ChannelApi,
    Accessibility,
    Uia,
    RemoteVision,
    WindowMetadata
}

public enum ObservedMessageKind
{
    Text,
    Image,
    Sticker,
    System
}

public enum ObservationEvidence
{
    BubbleAlignment,
    BubbleColor,
    AvatarSide,
    SenderLabel,
    ModelJudgement
}

public enum ObservedMessageQuality
{
    High,
    Medium,
    Low
}

/// <summary>
/// Unknown is the zero value. ConversationObservation.NewestSpeaker holds a nullable of this type,
/// so null and Unknown are separate states.
/// </summary>
public enum ConversationSpeakerRole
{
    Unknown,
    LocalUser,
    Counterpart
}

public enum PlatformKind
{
    Macos,
    Windows
}

public enum VisionPrivacyMode
{
    CloudAllowed
}

public enum AsrProvider
{
    Doubao,
    Alibaba
}

public enum AsrPrivacyMode
{
    CloudAllowed
}

public enum AsrProfile
{
    PushToTalk
}

public enum AsrSemantics
{
    Cumulative
}

public enum AsrEventKind
{
    Started,
    Partial,
    Final,
    Diagnostic,
    Cancelled,
    Usage,
    Failed
}

public enum AsrControlKind
{
    EndInput,
    Cancel
}
