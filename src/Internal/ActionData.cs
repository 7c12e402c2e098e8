/*
 * Enumerates action kinds, the scope of a parameter change (one object or global), and six
 * comparison operators.
 */
namespace Sylenor.Internal
{
    /// <summary>
    /// Most actions come in a single form plus All and AllExcept variants; SetVolume, SetPitch,
    /// SetParam, ResetParam and PostEvent have no such variants.
    /// </summary>
    public enum ActionType
    {
        Stop,
        StopAll,
        StopAllExcept,
        Pause,
        PauseAll,
        PauseAllExcept,
        Resume,
        ResumeAll,
        ResumeAllExcept,
        Mute,
        MuteAll,
        MuteAllExcept,
        Unmute,
        UnmuteAll,
        UnmuteAllExcept,
        SetVolume,
        ResetVolume,
        ResetVolumeAll,
        ResetVolumeAllExcept,
        SetPitch,
        ResetPitch,
        ResetPitchAll,
        ResetPitchAllExcept,
        SetParam,
        ResetParam,
        PostEvent,
    }

    public enum ParamChangeScope
    {
        Object,
        Global
    }

    public enum ComparisonType
    {
        EqualTo,
        NotEqualTo,
        GreaterThan,
        GreaterThanOrEqualTo,
        LessThan,
        LessThanOrEqualTo
    }
}
