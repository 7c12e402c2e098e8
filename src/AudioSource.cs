namespace Sylenor
{
    /// <summary>
    /// Event flags.
    /// </summary>
    [System.Flags]
    public enum AudioEventFlags
    {
        /// <summary>
        /// Preserve event.
        /// </summary>
        Preserve = 1 << 0,

        /// <summary>
        /// Play manually.
        /// </summary>
        PlayManually = 1 << 1,

        /// <summary>
        /// If an event may be played more than once at the same time.
        /// </summary>
        ReplayableInstance = 1 << 2,
    }

    /// <summary>
    /// Each property has Get, Set and Reset; Reset returns it to the base value, not a previous
    /// set.
    /// </summary>
    public interface IAudioVoice
    {
        void    Reset();

        float   GetVolume();
        void    SetVolume(float inVolume);
        void    ResetVolume();

        float   GetPitch();
        void    SetPitch(float inPitch);
        void    ResetPitch();
        
        bool    GetPause();
        void    SetPause(bool inbPause);
        void    ResetPause();
        
        bool    GetMute();
        void    SetMute(bool inbMute);
        void    ResetMute();
        
        float   GetLowPassFilter();
        void    SetLowPassFilter(float inLowPassFilter);
        void    ResetLowPassFilter();

        float   GetTimeScale();
        void    SetTimeScale(float inTimeScale);
        void    ResetTimeScale();
    }
}
