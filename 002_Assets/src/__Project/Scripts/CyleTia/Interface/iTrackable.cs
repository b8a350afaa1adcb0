/*
 * Disposable trackable contract with a settable name, page container, current track ID and track
 * list.
 */
using System;
using System.Collections.Generic;
using Castle;

namespace CyleTia
{
    public interface iTrackable : IDisposable
    {
        string   Name
        {
            get;
            set;
        }

        PageContainer AllPages
        {
            get;
            set;
        }

        /// <summary>
        /// The current track is named by a string, separate from the Track objects in Tracks.
        /// </summary>
        string   CurrentTrackID
        {
            get;
            set;
        }

        List<Track> Tracks
        {
            get;
            set;
        }

    }
}
