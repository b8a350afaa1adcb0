// A plain stand-in for Unity's MissingReferenceException (access to a destroyed object).
using System;

namespace UnityEngine
{
	public class MissingReferenceException : SystemException
	{
		public MissingReferenceException()
			: base("A Unity object that was destroyed is still being accessed.")
		{
		}

		public MissingReferenceException(string message)
			: base(message)
		{
		}

		public MissingReferenceException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
