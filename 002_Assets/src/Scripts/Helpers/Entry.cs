/*
 * Describes one page in the progress bar. Its UID is copied onto the page's button and used to
 * look that button up again, Locked sets whether the button is disabled, and ButtonRef is a text
 * ID that names the button's layout resource.
 */
namespace ProgressBar
{
    public class Entry
    {
        public string Name;
        public string UID;
        public string ClassName;
        public bool Completed;
        public bool Hidden;
        public bool Locked;
        public string ButtonRef;
        public string PictureRef;

        public Entry()
        { }
        /// <summary>
        /// pictureRef defaults to an empty string, so callers can leave it out.
        /// </summary>
        public Entry(string uid, string className, string name, bool completed, bool hidden, bool locked, string buttonRef, string pictureRef = "")
        {
            this.UID = uid;
            this.ClassName = className;
            this.Name = name;
            this.Completed = completed;
            this.Hidden = hidden;
            this.Locked = locked;
            this.ButtonRef = buttonRef;
            this.PictureRef = pictureRef;
        }
    }
}
