/*
 * Holds process-wide static switches and counters for threads, mobile movie playback, perspective
 * window instances and high-resolution fonts, read and written directly as public fields.
 */
using UnityEngine;

namespace Castle
{
    public class Configuration
    {
        // CORE
        public static bool EnableThreads = false;

        // movie
        public static bool EnableMobileMoviePlugin = true;

        // perspective window
        public static int PERSPECTIVE_WINDOW_INSTANCE_COUNT;
        public static int PERSPECTIVE_WINDOW_INSTANCE_WARNING_THRESHOLD = 6;

        // font
        public static bool EnableHighResolutionFonts = false;

        public Configuration() { }
    }
}
