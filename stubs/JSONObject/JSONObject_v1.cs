// A stand-in for the vendored Unity asset "JSONObject" (the copy in namespace JSONObject_v1) with the members cmSableAPI_v1 calls.
using JSONObjectCommon;

namespace JSONObject_v1
{
	public class JSONObject : JSONObjectBase<JSONObject>
	{
		public JSONObject()
		{
		}

		public JSONObject(Type t)
		{
			Init(t);
		}

		// Parses json; text that is not JSON gives a NULL object, as the asset did.
		public JSONObject(string json)
		{
			Parse(json);
		}

		public string print()
		{
			return Text();
		}
	}
}
