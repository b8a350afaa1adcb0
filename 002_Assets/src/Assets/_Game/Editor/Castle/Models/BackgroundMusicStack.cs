using System.Collections.Generic;
using System.Xml.Serialization;
using CyleTia.Configuration;

namespace CyleTia {
  /// <summary>
  /// The background music in play order: the top of the stack is the music that plays; pushing a new music pauses the
  /// one below it until the new one is popped. Kept in the project configs, so a continued case resumes its music.
  /// </summary>
  [XmlType("CyleTia.BackgroundMusicStack")]
  public class BackgroundMusicStack : ProjectConfiguration {
    [XmlArray("Music"), XmlArrayItem("BackgroundMusic")]
    public List<BackgroundMusicModel> Music = new List<BackgroundMusicModel>();

    public BackgroundMusicStack() : base("BackgroundMusicStack") { }

    public BackgroundMusicModel peek() {
      if (Music.Count > 0) {
        return Music[Music.Count - 1];
      }
      return null;
    }

    public void push(BackgroundMusicModel music) {
      Music.Add(music);
    }

    public BackgroundMusicModel pop() {
      BackgroundMusicModel top = peek();
      if (top != null) {
        Music.RemoveAt(Music.Count - 1);
      }
      return top;
    }
  }
}
