using static Castle.Defines;
using Castle.Units;

namespace Castle
{
	/// <summary>
	/// Resoultion type ->
	/// If it's not fixed, the condition is an and combination:
	/// For example:
	/// RATIO_16_9:
	/// The resolution is 16_9 AND (if ignoreResolution is false) 
	/// the resolution lies within resolutionMin/resolutionMax.
	/// 
	/// IPAD:
	/// Resolution is 1024x768 or 768x1024,
	/// the resolution range is not checked
	/// 
	/// ANY:
	/// every ratio matches
	/// </summary>
	public struct cuiStylerCondition
	{	
		public ResolutionType	type;
		public bool				ignoreResolution;
		public Vector2i			resolutionMin;
		public Vector2i			resolutionMax;

		public bool match(Vector2i resolution)
		{
			// if special resolution types have been selected, they are always just compared by the type

			if (type == ResolutionType.RATIO_IPAD1 || type == ResolutionType.RATIO_IPAD3 ||
				type == ResolutionType.RATIO_IPHONE1 || type == ResolutionType.RATIO_IPHONE4 ||
				type == ResolutionType.RATIO_IPHONE5)
			{
				return matchType(resolution);
			}

			return matchType(resolution) && (ignoreResolution || matchResolution(resolution));
		}

		private bool matchResolution(Vector2i resolution)
		{
			return (resolutionMin.x <= resolution.x && resolution.x < resolutionMax.x) && (resolutionMin.y <= resolution.y && resolution.y < resolutionMax.y);
		}

		private bool matchType(Vector2i resolution)
		{
			switch (type)
			{
				case Defines.ResolutionType.RATIO_IPHONE1:
					return (resolution.x == 320 && resolution.y == 480 || resolution.y == 320 && resolution.x == 480);
				case Defines.ResolutionType.RATIO_IPHONE4:
					return (resolution.x == 640 && resolution.y == 960 || resolution.y == 640 && resolution.x == 960);
				case Defines.ResolutionType.RATIO_IPHONE5:
					return (resolution.x == 640 && resolution.y == 1136 || resolution.y == 640 && resolution.x == 1136);
				case Defines.ResolutionType.RATIO_IPAD1:
					return (resolution.x == 768 && resolution.y == 1024 || resolution.y == 768 && resolution.x == 1024);
				case Defines.ResolutionType.RATIO_IPAD3:
					return (resolution.x == 1536 && resolution.y == 2048 || resolution.y == 1536 && resolution.x == 2048);
				case Defines.ResolutionType.RATIO_5_4:
				{
					float theRatio		= 1.25f;
					return (resolution.x / (float)resolution.y == theRatio || resolution.y / (float)resolution.x == theRatio);
				}
				case Defines.ResolutionType.RATIO_4_3:
				{
					float theRatio		= 1.3333334f;
					return (resolution.x / (float)resolution.y == theRatio || resolution.y / (float)resolution.x == theRatio);
				}
				case Defines.ResolutionType.RATIO_3_2:
				{
					float theRatio		= 1.5f;
					return (resolution.x / (float)resolution.y == theRatio || resolution.y / (float)resolution.x == theRatio);
				}
				case Defines.ResolutionType.RATIO_16_9:
				{
					float theRatio		= 1.7777778f;
					return (resolution.x / (float)resolution.y == theRatio || resolution.y / (float)resolution.x == theRatio);
				}
				case Defines.ResolutionType.RATIO_16_10:
				{
					float theRatio		= 1.6f;
					return (resolution.x / (float)resolution.y == theRatio || resolution.y / (float)resolution.x == theRatio);
				}
				case Defines.ResolutionType.ANY:
				{
					return true;
				}
				default:
				{
					return true;
				}
			}
		}
	};
}
