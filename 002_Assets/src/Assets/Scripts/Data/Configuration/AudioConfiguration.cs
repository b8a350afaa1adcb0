/*
 * Project configuration holding default music and sound-effect volume levels.
 */
using System.Xml.Serialization;
using Castle;

namespace CyleTia.Configuration
{
    public class AudioConfiguration : ProjectConfiguration
    {
        public float MusicVolume = 0.33f;
        public float SFXVolume = 0.6f;
    }
}
