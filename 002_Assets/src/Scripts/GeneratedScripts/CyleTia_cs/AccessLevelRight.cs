#pragma warning disable 109
namespace CyleTia {
	/// <summary>
	/// Who may see a section: VISIBLE sections are listed (progress bar, guide), HIDDEN ones are skipped.
	/// </summary>
	public enum AccessLevelRight {
		VISIBLE,
		HIDDEN
	}
}
/** @} **/
#pragma warning restore 109
