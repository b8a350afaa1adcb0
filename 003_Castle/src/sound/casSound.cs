using System;
using UnityEngine;

namespace Castle.Utilities {
    /// <summary>
    /// A sound of a casSoundManager: an AudioClip loaded from Resources and played through the AudioSource
    /// that the manager allocates for it.  SoundType is the channel ("SFX", "MUSIC") whose volume and mute apply.
    /// A sound that was played and has run to its end is AT_END.
    /// </summary>
    public class casSound : IDisposable {
        public enum SoundState { Play, Pause, Stop, AT_END }

        private casSoundManager manager;
        private string uid;
        private string soundType;
        private AudioClip clip;
        private AudioSource source;
        private bool loop = false;
        private SoundState state = SoundState.Stop;

        protected casSound( casSoundManager manager, string uid, string path, string soundType ) {
            this.manager = manager;
            this.uid = uid;
            this.soundType = soundType;
            clip = Resources.Load<AudioClip>( UnityPaths.getResourcePathFrom( path ) );
            if ( clip == null ) {
                Debug.Log( "casSound.makeSound: sound not found. " + path );
            }
        }

        /// <summary>
        /// makes the sound, registers it with the manager under uid and gets it a source.
        /// </summary>
        public static casSound makeSound( casSoundManager mgr, string uid, string path, string soundType ) {
            casSound sound = new casSound( mgr, uid, path, soundType );
            mgr.addSound( uid, sound );
            mgr.allocateSource( sound );
            return sound;
        }

        public string SoundType {
            get { return soundType; }
        }

        public AudioClip Clip {
            get { return clip; }
        }

        public AudioSource Source {
            get { return source; }
            set {
                source = value;
                if ( source != null ) {
                    source.loop = loop;
                }
            }
        }

        public bool Loop {
            get { return loop; }
            set {
                loop = value;
                if ( source != null ) {
                    source.loop = loop;
                }
            }
        }

        public SoundState State {
            get {
                if ( state == SoundState.Play && source != null && !source.isPlaying ) {
                    return SoundState.AT_END;
                }
                return state;
            }
        }

        public void play() {
            if ( source != null ) {
                source.Play();
            }
            state = SoundState.Play;
        }

        public void pause() {
            if ( source != null ) {
                source.Pause();
            }
            state = SoundState.Pause;
        }

        public void stop() {
            if ( source != null ) {
                source.Stop();
            }
            state = SoundState.Stop;
        }

        /// <summary>
        /// stops the sound, takes it out of its manager and frees its source.
        /// </summary>
        public void Dispose() {
            stop();
            if ( manager != null && manager.getSound( uid ) == this ) {
                manager.removeSound( uid );
            }
            if ( source != null ) {
                UnityEngine.Object.Destroy( source );
                source = null;
            }
        }
    }
}
