// A stand-in for Boo.Lang.Runtime.RuntimeServices (the Boo runtime): only op_Addition(string, float), the string concatenation that EpilepsyTreatment.cs calls.
namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		public static string op_Addition(string lhs, float rhs)
		{
			return lhs + rhs;
		}
	}
}
