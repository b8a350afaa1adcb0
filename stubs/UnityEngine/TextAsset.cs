// A plain stand-in for Unity's TextAsset: the text of a file found by Resources.Load.
namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly string m_Text;

		internal TextAsset(string text)
		{
			m_Text = text;
		}

		public string text
		{
			get { return m_Text; }
		}

		public override string ToString()
		{
			return m_Text;
		}
	}
}
