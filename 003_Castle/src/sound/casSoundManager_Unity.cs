/*
 * Keeps sounds in a dictionary by uid, and each type's volume and mute in two further
 * dictionaries. allocateSource gives a sound an AudioSource on one shared GameObject, created on
 * first need, and sets that source from the type's current settings. setTypeVolume and muteType
 * store a new setting, push it to the source of each registered sound of that type, and then raise
 * the matching event. A type's settings can be stored before any sound of that type exists, and
 * they apply to sources allocated later.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Castle.Utilities {
    /// <summary>
    /// The Unity sound manager: one for the program (getSoundManager), keeping the sounds by uid and
    /// giving each an AudioSource on its GameObject "Castle.SoundManager".  Volume and mute are kept
    /// per sound type (channel) and applied to every sound of that type.
    /// </summary>
    public class casSoundManager_Unity : casSoundManager {
        public event SoundManagerDelegate OnTypeVolumeChange;
        public event SoundManagerDelegate OnTypeMuteChange;

        private static casSoundManager_Unity inst = null;

        private GameObject soundHome;
        private Dictionary<string, casSound> sounds = new Dictionary<string, casSound>();
        private Dictionary<string, float> typeVolume = new Dictionary<string, float>();
        private Dictionary<string, bool> typeMute = new Dictionary<string, bool>();

        protected casSoundManager_Unity() {
        }

        /// <summary>
        /// Creates the instance on the first call and returns that same instance afterwards.
        /// </summary>
        public static casSoundManager getSoundManager() {
            if ( inst == null ) {
                inst = new casSoundManager_Unity();
            }
            return inst;
        }

        public IList<casSound> AllSounds {
            // Returns a new list of the values, so adding or removing sounds while iterating the
            // result does not disturb it.
            get { return new List<casSound>( sounds.Values ); }
        }

        public void addSound( string uid, casSound sound ) {
            // An existing uid is overwritten, and the earlier sound leaves the dictionary without
            // being stopped or disposed.
            sounds[uid] = sound;
        }

        public bool removeSound( string uid ) {
            return sounds.Remove( uid );
        }

        public casSound getSound( string uid ) {
            casSound sound = null;
            sounds.TryGetValue( uid, out sound );
            return sound;
        }

        public void allocateSource( casSound sound ) {
            // A sound that already has a source keeps it, so a second call adds no second
            // AudioSource.
            if ( sound.Source == null ) {
                if ( soundHome == null ) {
                    soundHome = new GameObject( "Castle.SoundManager" );
                }
                AudioSource source = soundHome.AddComponent<AudioSource>();
                source.clip = sound.Clip;
                // A type that was never set gets volume 1 and mute off from the getters below.
                source.volume = getTypeVolume( sound.SoundType );
                source.mute = getTypeMute( sound.SoundType );
                sound.Source = source;
            }
        }

        public List<casSound> getSoundsByType( string soundType ) {
            List<casSound> list = new List<casSound>();
            foreach ( casSound sound in sounds.Values ) {
                if ( sound.SoundType == soundType ) {
                    list.Add( sound );
                }
            }
            return list;
        }

        public void setTypeVolume( string soundType, float volume ) {
            typeVolume[soundType] = volume;
            // getSoundsByType scans every sound into a new list. Sounds without a source are
            // skipped here and pick up the stored value when allocateSource runs later.
            foreach ( casSound sound in getSoundsByType( soundType ) ) {
                if ( sound.Source != null ) {
                    sound.Source.volume = volume;
                }
            }
            if ( OnTypeVolumeChange != null ) {
                OnTypeVolumeChange( this, new SoundManagerEventArgs_VolumeChange( soundType, volume ) );
            }
        }

        public void muteType( string soundType, bool muteOn ) {
            typeMute[soundType] = muteOn;
            foreach ( casSound sound in getSoundsByType( soundType ) ) {
                if ( sound.Source != null ) {
                    sound.Source.mute = muteOn;
                }
            }
            if ( OnTypeMuteChange != null ) {
                OnTypeMuteChange( this, new SoundManagerEventArgs_MuteChange( soundType, muteOn ) );
            }
        }

        /// <summary>
        /// Defaults to full volume for a type whose volume has never been set.
        /// </summary>
        public float getTypeVolume( string soundType ) {
            float volume;
            if ( typeVolume.TryGetValue( soundType, out volume ) ) {
                return volume;
            }
            return 1f;
        }

        public bool getTypeMute( string soundType ) {
            bool mute;
            if ( typeMute.TryGetValue( soundType, out mute ) ) {
                return mute;
            }
            return false;
        }
    }
}
