/*
 * Holds the track groups offered for selection, the selected one and two display flags.
 * CurrentTrackGroup starts null, and nothing checks it against trackList.
 */
#pragma warning disable 109
using Castle;
using CyleTia;
using Castle.Serialization;
using System.Xml.Serialization;
using System.Collections.Generic;
namespace CyleTia{
	public class TrackSelectionModel{
		private List<TrackGroup> _trackList = new List<TrackGroup>();
		private TrackGroup currentTrackGroup;
		public bool allowStudentSet = true;
		public bool ShowBackButton;
		public List<TrackGroup> trackList { get { return _trackList; } set { _trackList = value; } }
		public TrackGroup CurrentTrackGroup { get { return currentTrackGroup; } set { currentTrackGroup = value; } }
	}
}
/** @} **/
#pragma warning restore 109
