namespace Castle
{
	/// <summary>
	/// A key and value that XmlSerializer keeps (it writes a KeyValuePair as an empty element: its Key and Value are read-only).
	/// </summary>
	public struct SerializableKeyValuePair<TKey, TValue>
	{
		public TKey Key;
		public TValue Value;

		public SerializableKeyValuePair(TKey key, TValue value)
		{
			Key = key;
			Value = value;
		}
	}
}
