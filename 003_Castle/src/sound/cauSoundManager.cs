/*
 * Declares a sound manager that stores sounds under string uids, keeps volume and mute per sound
 * type, and raises events when these change.
 */
using System.Collections;
using System.Collections.Generic;

using Castle.Generics;

namespace Castle.Utilities {
    /// <summary>
    /// Handlers receive the manager as a casSoundManager plus a SoundManagerEventArgs.
    /// </summary>
    public delegate void SoundManagerDelegate( casSoundManager sender, SoundManagerEventArgs args );

    public interface casSoundManager {
        event SoundManagerDelegate OnTypeVolumeChange;
        event SoundManagerDelegate OnTypeMuteChange;

        /// <summary>
        /// Exposed as IList, while getSoundsByType returns a concrete List&lt;casSound&gt;.
        /// </summary>
        IList<casSound> 		AllSounds { get; }
        void 					addSound( string uid, casSound sound );
        /// <summary>
        /// removeSound reports through its bool, unlike addSound, which returns nothing.
        /// </summary>
        bool 					removeSound( string uid );
        casSound 				getSound( string uid );
        void 					allocateSource( casSound sound );
        List<casSound> 			getSoundsByType( string soundType );
        void 					setTypeVolume( string soundType, float volume  );
        void 					muteType( string soundType, bool muteOn );
        float 					getTypeVolume( string soundType );
        bool 					getTypeMute( string soundType );
    }
}
