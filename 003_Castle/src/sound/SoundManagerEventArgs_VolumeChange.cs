/*
 * Event data naming a sound type and the volume setTypeVolume just set for it.
 */
namespace Castle.Utilities {
    public class SoundManagerEventArgs_VolumeChange : SoundManagerEventArgs {
        public float Volume;

        public SoundManagerEventArgs_VolumeChange( string soundType, float volume ) : base( soundType ) {
            Volume = volume;
        }
    }
}
