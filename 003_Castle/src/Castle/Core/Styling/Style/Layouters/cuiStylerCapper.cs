/*
 * Clamps a target window's position and size between per-condition min/max bounds, where each
 * condition is matched against the window manager's viewport resolution. The cap methods append
 * conditions in order and return this, so calls can be chained. apply() runs calculateRegion,
 * which caps the position first and then passes the result into the size pass, and writes both
 * values back to the target. Both passes walk the same condition list, each filtering by its own
 * target value. MultuallyExclusiveConditions decides whether a pass stops at the first condition
 * that changes the value.
 */
using Castle;
using Castle.Generics;
using Castle.Units;
using Castle.Utilities;
using System.Collections.Generic;
using static Castle.Defines;

namespace Castle
{
public class cuiStylerCapper : cuiStyler_Base, cuiWindowRegionStyler, cuiWindowPositionStyler, cuiWindowSizeStyler
{
	/// <summary>
	/// When true, each pass stops at the first matching condition whose cap actually changed the
	/// value; when false, every matching condition is evaluated.
	/// </summary>
	protected bool multuallyExclusiveConditions	= false;

	/// <summary>
	/// caps window positions between different min/max values
	/// for different resolutions.
	/// use the multuallyExclusiveConditions property to remove clipping between conditions.
	/// </summary>
	protected List<KeyValuePair<cuiStylerCondition, options>> conditions = new List<KeyValuePair<cuiStylerCondition,options>>();

	public cuiStylerCapper() : base()
	{
		
	}

	/// <summary>
	/// Copy Constructor
	/// </summary>
	/// <param name="copy"></param>
	public cuiStylerCapper(cuiStylerCapper copy) : base(copy)
	{
		// The list holds struct pairs, so the copy's entries are independent values and adding
		// caps to one styler does not affect the other.
		conditions = new List<KeyValuePair<cuiStylerCondition, options>>(copy.conditions);
		multuallyExclusiveConditions = copy.multuallyExclusiveConditions;
	}

	public bool  calculateRegion(cuiWindow window, WindowRegion region, out WindowRegion newRegion)
	{
		bool	bres		= false;
		WindowRegion original	= new WindowRegion(region);
		newRegion				= new WindowRegion(region);

		// The size pass receives the already position-capped region; the returned flag comes from
		// calculateSize alone, which returns true on every path.
		bres = calculatePosition(window, region, out original);
		bres = calculateSize(window, original, out newRegion);

		return bres;
	}

	public bool calculatePosition(cuiWindow window, WindowRegion region, out WindowRegion newRegion)
	{
		//WindowRegion copy---
		newRegion = new WindowRegion(region);
		newRegion.PositionCoordinates	= cuiWindow.Coordinates.Local;
		//Stuff
		cuiWindowManager		manager		= null;
		manager								= window.WindowManager;

		// Without a window manager no resolution is known, so no caps apply, but the region still
		// goes through calculatePositionFromWindow.
		if (manager != null)
		{
			Vector2i	resolution			= manager.getViewport().Resolution;
			Vector2i	newPosition			= new Vector2i();

			foreach (KeyValuePair<cuiStylerCondition, options> condPair in conditions)
			{
				cuiStylerCondition	condition	= condPair.Key;
				options				option		= condPair.Value;

				if (condition.match(resolution) && option.targetValue == options.TargetValue.POSITION)
				{
					// Each condition clamps the incoming region.Pos, not the value left by an
					// earlier condition; e.g. x=500 with maxima 400 then 300 yields 400 when
					// exclusive, else 300. A later condition that changes nothing leaves the
					// earlier result in place.
					if (rangeCap(region.Pos, option.min, option.max, out newPosition))
					{
						newRegion.Pos			= newPosition;

						if (MultuallyExclusiveConditions)
							break;
					}
				}
			}
		}
		//Stuff END

		newRegion.calculatePositionFromWindow(window);

		return true;
	}

	public bool calculateSize(cuiWindow window, WindowRegion region, out WindowRegion newRegion)
	{
		//WindowRegion copy---
		newRegion = new WindowRegion(region);
		newRegion.SizeCoordinates		= cuiWindow.Coordinates.Local;
		//Stuff
		cuiWindowManager		manager		= null;
		manager								= window.WindowManager;

		if (manager != null)
		{
			Vector2i	resolution			= manager.getViewport().Resolution;
			Vector2i	newSize				= new Vector2i();

			foreach (KeyValuePair<cuiStylerCondition, options> condPair in conditions)
			{
				cuiStylerCondition	condition	= condPair.Key;
				options				option		= condPair.Value;

				if (condition.match(resolution) && option.targetValue == options.TargetValue.SIZE)
				{
					// Same rule as for position: every cap starts from the incoming region.Size,
					// and the last condition that changed it wins unless the loop breaks first.
					if (rangeCap(region.Size, option.min, option.max, out newSize))
					{
						newRegion.Size			= newSize;

						if (MultuallyExclusiveConditions)
							break;
					}
				}
			}
		}
		//Stuff END
		newRegion.calculateSizeFromWindow(window);

		return true;
	}

	public override void  apply()
	{
		if (Target != null)
			DebugLight.log(GetType().ToString() + " apply to target " + Target.getPathToParent()); 
			
		// preventFallacy blocks re-entry while this call runs, for example through targetEvent
		// reaching apply again.
		if (preventFallacy || Target == null || Target.WindowManager == null)
			return;

		preventFallacy				= true;
		WindowRegion reg;
		if (calculateRegion(Target, Target.WindowRegion, out reg))
		{
			// Position is assigned before size, matching the order in which calculateRegion
			// computed them.
			Target.Pos							= reg.Pos;
			Target.Size							= reg.Size;
		}

		preventFallacy				= false;
	}
	
	/// <summary>
	/// Add a position cap by position only
	/// </summary>
	/// <param name="min"></param>
	/// <param name="max"></param>
	/// <param name="resType"></param>
	public cuiStylerCapper capPosition(Vector2i min, Vector2i max, ResolutionType resType)
	{
		cuiStylerCondition cond	= new cuiStylerCondition();
		options op				= new options();

		op.min					= min;
		op.max					= max;
		op.targetValue			= options.TargetValue.POSITION;

		cond.type				=	resType;
		// With ignoreResolution set, only the ResolutionType has to match, so the cap applies at
		// any resolution of that type.
		cond.ignoreResolution	=	true;

		conditions.Add(newPair(cond, op));

		return this;
	}

	/// <summary>
	/// Adds a position cap relevant for a resolution
	/// </summary>
	/// <param name="min"> postion min value </param>
	/// <param name="max"> position max value </param>
	/// <param name="resType"> the resolution type that has to match </param>
	/// <param name="resolutionMin"> the first resolution that may execute this condition </param>
	/// <param name="resolutionMax"> the highest resolution size that may execute this condition </param>
	public cuiStylerCapper capPosition(Vector2i min, Vector2i max, ResolutionType resType, Vector2i resolutionMin, Vector2i resolutionMax)
	{
		cuiStylerCondition cond	= new cuiStylerCondition();
		options op				= new options();

		op.min					= min;
		op.max					= max;
		op.targetValue			= options.TargetValue.POSITION;

		cond.type				= resType;
		// The range check treats resolutionMin as inclusive and resolutionMax as exclusive on each
		// axis, e.g. min 1024x768 and max 1920x1080 accept 1024x768 but reject 1920x1080.
		cond.resolutionMin		= resolutionMin;
		cond.resolutionMax		= resolutionMax;

		conditions.Add(newPair(cond, op));

		return this;
	}

	public cuiStylerCapper capSize(Vector2i min, Vector2i max, ResolutionType resType)
	{
		cuiStylerCondition cond	= new cuiStylerCondition();
		options op				= new options();

		op.targetValue			= options.TargetValue.SIZE;
		op.min					= min;
		op.max					= max;

		cond.type				= resType;
		cond.ignoreResolution	=	true;

		conditions.Add(newPair(cond, op));

		return this;
	}

	public cuiStylerCapper capSize(Vector2i min, Vector2i max, ResolutionType resType, Vector2i resolutionMin, Vector2i resolutionMax)
	{
		cuiStylerCondition cond	= new cuiStylerCondition();
		options op				= new options();

		op.targetValue			= options.TargetValue.SIZE;
		op.min					= min;
		op.max					= max;

		cond.type				= resType;
		cond.resolutionMin		= resolutionMin;
		cond.resolutionMax		= resolutionMax;

		conditions.Add(newPair(cond, op));

		return this;
	}

	public bool MultuallyExclusiveConditions
	{
		get { return multuallyExclusiveConditions; }
		set { multuallyExclusiveConditions = value; }
	}

	public override cuiStyler copy()
	{
		return new cuiStylerCapper(this);
	}

	protected void targetEvent(cuiWindow sender)
	{
		apply();
	}

	protected void targetEvent(Vector2i pos)
	{
		apply();
	}

	/// <summary>
	/// Clamps each axis independently; e.g. source (5,50), min (10,0), max (100,40) gives (10,40)
	/// and returns true. A value already inside the bounds is copied unchanged and the comparison
	/// reports no change.
	/// </summary>
	private bool rangeCap(Vector2i source, Vector2i min, Vector2i max, out Vector2i result)
	{
		result					= new Vector2i(source);
		if (source.x < min.x)
		{
			result.x			= min.x;
		}
		else if (source.x > max.x)
		{
			result.x			= max.x;
		}
		
		if (source.y < min.y)
		{
			result.y			= min.y;
		}
		else if (source.y > max.y)
		{
			result.y			= max.y;
		}
		
		return result != source;
	}

	private KeyValuePair<cuiStylerCondition, options> newPair(cuiStylerCondition newCond, options newOpt)
	{
		return new KeyValuePair<cuiStylerCondition, options>(newCond, newOpt); 
	}

	/// <summary>
	/// One cap entry: the bounds, plus whether they apply to position or to size.
	/// </summary>
	protected struct options
	{
		public enum TargetValue
		{
			POSITION,
			SIZE
		}

		public options.TargetValue		targetValue;
		public Vector2i					min;
		public Vector2i					max;
	}
}
}
