/*
 * Reference view contract. It loads entry buttons from an iReference, displays an entry by
 * reference ID, and keeps the current and last entry IDs. requestClose asks its owner to close it.
 */
using Castle;
using System;
using UnityEngine;

namespace CyleTia.References
{
	public interface IReferenceView : IDisposable
	{
		event ReferenceViewEvent requestClose;
		cuiWindow TopWindow { get; }

		string CurrentEntryReferenceID { get; }

		string LastEntryReferenceID { get; }

		iPage CurrentPage { get; set; }

		void DisplayEntry(string referenceID);

		void LoadEntryButtons(iReference glossary);


		bool DestroyPageWindowOnEnd { get; set; }
	}

	public delegate void ReferenceViewEvent(IReferenceView view);
}
