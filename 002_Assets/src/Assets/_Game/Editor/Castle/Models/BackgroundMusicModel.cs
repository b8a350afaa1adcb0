using System.Xml.Serialization;
using Castle.Utilities;

namespace CyleTia {
  /// <summary>
  /// One background music track: its id, the resource path of the sound, and the sound once it was made.
  /// </summary>
  [XmlType("CyleTia.BackgroundMusicModel")]
  public class BackgroundMusicModel {
    [XmlAttribute]
    public string UID = System.Guid.NewGuid().ToString();

    public string ResourcePath = string.Empty;

    [XmlIgnore]
    public casSound Sound { get; set; }

    public BackgroundMusicModel() { }
  }
}
