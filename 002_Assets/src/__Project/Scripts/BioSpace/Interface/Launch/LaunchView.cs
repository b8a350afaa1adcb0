using Castle;
using System;

namespace CyleTia
{
	/// <summary>
	/// The view shown at launch: the sign-in form (user, password, messages) with its account and skip buttons.
	/// </summary>
	public interface LaunchView : IDisposable
	{
		event LaunchViewLoginEvent onLoginRequest;
		event LaunchViewEvent onAccountCreateRequest;
		event LaunchViewEvent debugSkipRequest;

		string Message { get; set; }
		bool EnableLoginFields { get; set; }
		string Username { get; }
		string Password { get; }
		string ApplicationName { get; set; }
		string AppDescription { get; set; }

		cuiWindow TopWindow { get; }

		void clearPassword();
		void clearFields();
	}

	public delegate void LaunchViewEvent(LaunchView view);

	public delegate void LaunchViewLoginEvent(LaunchView view, string user, string pass);
}
