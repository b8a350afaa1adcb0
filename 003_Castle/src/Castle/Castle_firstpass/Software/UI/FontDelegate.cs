/*
 * Callback that receives a dtFontInterface, used to pass a font to listeners.
 */
namespace Castle {
    public delegate void FontDelegate(dtFontInterface font);
}
