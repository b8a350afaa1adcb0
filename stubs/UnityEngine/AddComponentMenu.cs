// A plain stand-in for Unity's AddComponentMenu attribute (an editor menu path; nothing reads it here).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		private string m_AddComponentMenu;

		public AddComponentMenu(string menuName)
		{
			m_AddComponentMenu = menuName;
		}
	}
}
