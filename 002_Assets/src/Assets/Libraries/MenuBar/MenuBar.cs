using CyleTia.Configuration;

namespace CyleTia.MenuBar
{
	/// <summary>
	/// What the menu bar shows: save status, application version, audio settings, case role and user name.
	/// Every change is announced through <see cref="OnChange"/>.
	/// </summary>
	public class MenuBar
	{
		public delegate void MenuBarEvent(MenuBar sender);

		/// <summary>
		/// Sent after any value of the menu bar changed.
		/// </summary>
		public event MenuBarEvent OnChange;

		private Status status = Status.NONE;
		private string applicationVersion = string.Empty;
		private AudioConfiguration audioConfig;
		private string caseRole = string.Empty;
		private string username = string.Empty;

		public Status Status
		{
			get { return status; }
			set
			{
				status = value;
				sendOnChange();
			}
		}

		public string ApplicationVersion
		{
			get { return applicationVersion; }
			set
			{
				applicationVersion = value;
				sendOnChange();
			}
		}

		public AudioConfiguration AudioConfig
		{
			get { return audioConfig; }
			set
			{
				audioConfig = value;
				sendOnChange();
			}
		}

		public string CaseRole
		{
			get { return caseRole; }
			set
			{
				caseRole = value;
				sendOnChange();
			}
		}

		public string Username
		{
			get { return username; }
			set
			{
				username = value;
				sendOnChange();
			}
		}

		private void sendOnChange()
		{
			if (OnChange != null)
			{
				OnChange(this);
			}
		}
	}
}
