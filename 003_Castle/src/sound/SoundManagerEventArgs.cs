namespace Castle.Utilities {
    /// <summary>
    /// what a casSoundManager event is about: the sound type (channel, e.g. "SFX", "MUSIC") that changed.
    /// </summary>
    public class SoundManagerEventArgs {
        public string SoundType;

        public SoundManagerEventArgs( string soundType ) {
            SoundType = soundType;
        }
    }
}
