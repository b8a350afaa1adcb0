// A plain stand-in for Unity's GUISkin: the default styles the code reads (label, textField, scrollbars, settings).
namespace UnityEngine
{
	/// <summary>
	/// Only four styles exist here; Unity's skin also has button, box, toggle, window and others.
	/// </summary>
	public sealed class GUISkin : Object
	{
		readonly GUIStyle m_Label = new GUIStyle();
		readonly GUIStyle m_TextField = new GUIStyle();
		readonly GUIStyle m_HorizontalScrollbar = new GUIStyle();
		readonly GUIStyle m_VerticalScrollbar = new GUIStyle();
		readonly GUISettings m_Settings = new GUISettings();

		public GUISkin()
		{
			m_Label.name = "label";
			m_Label.wordWrap = true;
			m_TextField.name = "textfield";
			m_HorizontalScrollbar.name = "horizontalscrollbar";
			m_VerticalScrollbar.name = "verticalscrollbar";
		}

		public GUIStyle label
		{
			get { return m_Label; }
		}

		public GUIStyle textField
		{
			get { return m_TextField; }
		}

		public GUIStyle horizontalScrollbar
		{
			get { return m_HorizontalScrollbar; }
		}

		public GUIStyle verticalScrollbar
		{
			get { return m_VerticalScrollbar; }
		}

		public GUISettings settings
		{
			get { return m_Settings; }
		}
	}
}
