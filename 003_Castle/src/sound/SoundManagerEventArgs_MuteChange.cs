/*
 * Event data naming a sound type and the mute state muteType just set for it.
 */
namespace Castle.Utilities {
    public class SoundManagerEventArgs_MuteChange : SoundManagerEventArgs {
        public bool mute;

        public SoundManagerEventArgs_MuteChange( string soundType, bool mute ) : base( soundType ) {
            this.mute = mute;
        }
    }
}
