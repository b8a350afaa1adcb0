/*
 * Draws a row or column of bars inside the cells of a Table, with each bar's length held in values
 * as a fraction of its cell (0 empty, 1 full). The first update finds or creates a "Bar<i>" window
 * in each bar's cell, sets its thickness from barWidths, then lays out the lengths through
 * SetBarSizes according to the orientation. Attributes arrive as comma-separated strings through
 * setWindowDataAttributes, and sValues must be set before animating because it sizes the per-bar
 * target, step and direction arrays. SetChangeBarSizeEvent starts a per-frame animation that steps
 * bars toward their targets and detaches itself, notifying the communicator, once every bar has
 * arrived.
 */
using System.Collections.Generic;
using Castle;
using Castle.Units;
using Castle.Geom;
using System;
using System.Globalization;
using UnityEngine;

namespace Castle
{
	public class BarGraph : Table
	{
		public enum Orientation{Up, Down, Left, Right}

		Orientation orientation;

		float min = 0.0f;
		float max = 0.0f;

		/// <summary>
		/// max minus min, refreshed by every Min and Max setter and used as the divisor in
		/// CalcBarSizes.
		/// </summary>
		float diff;

		string barResource;

		public delegate void ChangeBarSizeDelegate(int[] barIndex, float[] value, float[] unitsPerFrame, BarGraphCommunicator sender);
		public event ChangeBarSizeDelegate ChangeBarSizeEvent;

		/// <summary>
		/// Communicator from the call that started the current animation; later calls made while it
		/// runs do not replace it.
		/// </summary>
		BarGraphCommunicator senderC;

		/// <summary>
		/// Scratch reference reused by Update while finding or creating each bar window.
		/// </summary>
		cuiWindow bar;
		/// <summary>
		/// Per-bar lengths as fractions of the cell; SetBarSizes applies index i to bars[i], so
		/// bars must be at least as long.
		/// </summary>
		float[] values = new float[0];
		cuiWindow[] bars = new cuiWindow[0];
		/// <summary>
		/// Relative thickness of each bar across its cell, indexed like values.
		/// </summary>
		float[] barWidths = new float[0];
		/// <summary>
		/// Animation direction per bar: 0 shrinks, 1 grows, -1 idle. ChangeBarSizes receives this
		/// same array and writes -1 into it when a bar arrives.
		/// </summary>
		int[] barI = new int[0];
		/// <summary>
		/// Target length per bar for the running animation.
		/// </summary>
		float[] val = new float[0];
		/// <summary>
		/// Step per frame per bar for the running animation.
		/// </summary>
		float[] upf = new float[0];

		/// <summary>
		/// Update detaches itself after its first run, so bar windows are built on the first frame
		/// rather than here.
		/// </summary>
		protected BarGraph(cuiWindow parent, string name) : base(parent,name)
		{
			OnUpdateEvent += Update;
		}

		public static void registerFactoryMethod () 
		{
			cuiFactory.addMakeTypeFunction("BarGraph", makeBarGraph);
		}
		
		public static BarGraph makeBarGraph (string name = "", List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null)
		{
			BarGraph temp = new BarGraph(parent, name);
			temp.setWindowDataAttributes(attributes ?? new List<cuiAttributePair>());
			return temp;
		}

		public float Min
		{
			get
			{
				return min;
			}
			set
			{
				min = value;
				Diff();
			}
		}

		/// <summary>
		/// Integer view of min; the getter truncates toward zero, so 2.7 reads as 2.
		/// </summary>
		public int iMin
		{
			get
			{
				return (int)min;
			}
			set
			{
				min = value;
				Diff();
			}
		}

		public float Max
		{
			get
			{
				return max;
			}
			set
			{
				max = value;
				Diff();
			}
		}

		public int iMax
		{
			get
			{
				return (int)max;
			}
			set
			{
				max = value;
				Diff();
			}
		}

		/// <summary>
		/// Also returns the new difference, e.g. min 10 and max 60 gives 50.
		/// </summary>
		float Diff()
		{
			return diff = max - min;
		}

		public Orientation GraphOrientation
		{
			get
			{
				return orientation;	
			}
			set
			{
				orientation = value;
			}
		}

		public float[] Values
		{
			get
			{
				return values;	
			}
			set
			{
				values = value;
				// Lengths are applied at once only if a bar window exists for every value, checked
				// through the last needed entry; before the first Update the entries are null and
				// Update applies the lengths instead.
				if(bars != null && values.Length <= bars.Length && (values.Length == 0 || bars[values.Length - 1] != null))
				{
					SetBarSizes();
				}
			}
		}

		/// <summary>
		/// Written with the invariant culture, so 0.5 always serialises as "0.5" and not "0,5".
		/// </summary>
		public string sValues
		{
			get
			{
				string temp = string.Empty;

				if(values.Length > 0)
				{
					for(int i = 0; i < values.Length - 1; i ++)
					{
						temp += values[i].ToString(CultureInfo.InvariantCulture) + ",";
					}
					temp += values[values.Length - 1].ToString(CultureInfo.InvariantCulture);
				}

				return temp;
			}
			set
			{
				// Split always yields at least one element, so an empty string gives one empty
				// entry, which Convert.ToSingle rejects with a FormatException; the list must hold
				// at least one number.
				string[] a = value.Split(',');
				values = new float[a.Length];
				// These arrays only grow, never shrink; a longer list replaces bars with an array
				// of nulls that Update fills again by name.
				if(bars == null || bars.Length < a.Length)
				{
					bars = new cuiWindow[a.Length];
				}
				if(barI == null || barI.Length < a.Length)
				{
					barI = new int[a.Length];
					// Newly grown direction slots start idle.
					for(int j = 0; j < barI.Length; j ++) barI[j] = -1;
				}
				if(val == null || val.Length < a.Length)
				{
					val = new float[a.Length];
				}
				if(upf == null || upf.Length < a.Length)
				{
					upf = new float[a.Length];
				}

				// No layout runs here; the parsed lengths reach the bar windows on the next
				// SetBarSizes call.
				for(int i = 0; i < a.Length; i ++)
				{
					values[i] = Convert.ToSingle(a[i], CultureInfo.InvariantCulture);
				}
			}
		}

		public float[] BarWidths
		{
			get
			{
				return barWidths;	
			}
			set
			{
				barWidths = value;
			}
		}

		public string sBarWidths
		{
			get
			{
				string temp = string.Empty;
				
				if(barWidths.Length > 0)
				{
					for(int i = 0; i < barWidths.Length - 1; i ++)
					{
						temp += barWidths[i].ToString(CultureInfo.InvariantCulture) + ",";
					}
					temp += barWidths[barWidths.Length - 1].ToString(CultureInfo.InvariantCulture);
				}
				
				return temp;
			}
			set
			{
				string[] a = value.Split(',');
				barWidths = new float[a.Length];
				
				if(bars == null || bars.Length < a.Length)
				{
					bars = new cuiWindow[a.Length];
				}
				
				for(int i = 0; i < a.Length; i ++)
				{
					barWidths[i] = Convert.ToSingle(a[i], CultureInfo.InvariantCulture);
				}
			}
		}

		public cuiWindow[] Bars
		{
			get
			{
				return bars;
			}
			set
			{
				bars = value;	
			}
		}

		public string BarResource
		{
			get
			{
				return barResource;	
			}

			set
			{
				barResource = value;
			}
		}

		public override List<cuiAttributePair> getWindowDataAttributes ()
		{
			List<cuiAttributePair> attributes = base.getWindowDataAttributes();
			// Orientation is stored as its integer, which setWindowDataAttributes casts back.
			attributes.Add(cuiFactory.makeAttr("Orientation", (int)GraphOrientation));
			attributes.Add(cuiFactory.makeAttr("Values", sValues));
			attributes.Add(cuiFactory.makeAttr("BarResource", BarResource));
			attributes.Add(cuiFactory.makeAttr("BarWidths", sBarWidths));
			
			return attributes;
		}
		
		public override void setWindowDataAttributes (List<cuiAttributePair> attributes)
		{
			base.setWindowDataAttributes(attributes);
			
			cuiAttributePair attribute = null;
			// Keys are matched case-sensitively; a Values entry also sizes the animation arrays
			// through sValues.
			for (int i = 0; i < attributes.Count; i ++)
			{
				attribute = attributes[i]; 
				if(attribute.Key ==  "Orientation")
				{
					GraphOrientation = (Orientation)Convert.ToInt32(attribute.Value);
				}
				else if(attribute.Key == "Values")
				{
					sValues = attribute.Value;
				}
				else if(attribute.Key == "BarResource")
				{
					BarResource = attribute.value;
				}
				else if(attribute.Key == "BarWidths")
				{
					sBarWidths = attribute.Value;
				}
			}
		}

		/// <summary>
		/// Up keeps a bar on the cell's bottom by moving it down as it grows: value 0.3 gives
		/// height 0.3 at y 0.7. Down keeps the position, so the bar hangs from the top; Left
		/// anchors at the right edge the same way and Right at the left. bars[i] must be non-null
		/// for every index of values.
		/// </summary>
		public void SetBarSizes()
		{
			if(orientation == Orientation.Up)
			{
				for(int i = 0; i < values.Length; i ++)
				{
					bars[i].RelativeSize = new Vector2f(bars[i].RelativeSize.x, values[i]);
					bars[i].RelativePos = new Vector2f(bars[i].RelativePos.x, 1 - values[i]);
				}
			}
			else if(orientation == Orientation.Down)
			{
				for(int i = 0; i < values.Length; i ++)
				{
					bars[i].RelativeSize = new Vector2f(bars[i].RelativeSize.x, values[i]);
				}
			}
			else if(orientation == Orientation.Left)
			{
				for(int i = 0; i < values.Length; i ++)
				{
					bars[i].RelativeSize = new Vector2f(values[i], bars[i].RelativeSize.y);
					bars[i].RelativePos = new Vector2f(1 - values[i], bars[i].RelativePos.y);
				}
			}
			else
			{
				for(int i = 0; i < values.Length; i ++)
				{
					bars[i].RelativeSize = new Vector2f(values[i], bars[i].RelativeSize.y);
				}
			}
		}

		/// <summary>
		/// Maps raw numbers onto the 0 to 1 range between min and max and writes them into values
		/// without laying out bars: with min 0 and max 50, 20 becomes 0.4. Any exception in the
		/// loop is caught and logged with one fixed message.
		/// </summary>
		void CalcBarSizes(float[] numbs)
		{
			try
			{
				for(int i = 0; i < numbs.Length; i ++)
				{
					values[i] = (numbs[i] - min) / diff;
				}
			}
			catch
			{
				Debug.LogError("The difference between max and min is 0. Division by 0 is impossible. Have you initialized max and min?");
			}
		}

		/// <summary>
		/// Same mapping for integers; subtracting the float min makes the arithmetic float.
		/// </summary>
		void CalcBarSizes(int[] numbs)
		{
			try
			{
				for(int i = 0; i < numbs.Length; i ++)
				{
					values[i] = (numbs[i] - min) / diff;
				}
			}
			catch
			{
				Debug.LogError("The difference between max and min is 0. Division by 0 is impossible. Have you initialized max and min?");
			}
		}

		/// <summary>
		/// Queues one bar to move toward value by unitsPerFrame each frame, shrinking when its
		/// current length is above the target and growing otherwise. Handlers are attached only
		/// when none is attached, so calls during a running animation just update the shared arrays
		/// and join it. barIndex must lie within the arrays sized by sValues.
		/// </summary>
		public void SetChangeBarSizeEvent(int barIndex, float value, float unitsPerFrame, BarGraphCommunicator sender = null)
		{

			val[barIndex] = value;
			upf[barIndex] = unitsPerFrame;
			if(Values[barIndex] > value)
			{
				barI[barIndex] = 0;
			}
			else
			{
				barI[barIndex] = 1;
			}
			if(ChangeBarSizeEvent == null)
			{
				senderC = sender;
				ChangeBarSizeEvent += ChangeBarSizes;
				OnUpdateEvent += UpdateBarSizes;
			}
		}
		
		/// <summary>
		/// Runs once per frame through UpdateBarSizes. A shrinking bar loses one step while above
		/// its target, then snaps to it and goes idle: from 0.5 toward 0.25 by 0.1 it shows 0.4,
		/// 0.3, 0.2, then 0.25. Growth mirrors this.
		/// </summary>
		public void ChangeBarSizes(int[] barID, float[] vals, float[] unitsPerFrame, BarGraphCommunicator sender)
		{
			// Stays true only if no bar was moving at the start of this frame, so teardown happens
			// on the frame after the last bar snaps.
			bool done = true;
			for(int i = 0; i < vals.Length; i ++)
			{
				if(barID[i] == 0)
				{
					done = false;
					if(values[i] > vals[i])
					{
						values[i] -= unitsPerFrame[i];
					}
					else
					{
						values[i] = vals[i];
						barID[i] = -1;
					}
				}
				else if(barID[i] == 1)
				{
					done = false;
					if(values[i] < vals[i])
					{
						values[i] += unitsPerFrame[i];
					}
					else
					{
						values[i] = vals[i];
						barID[i] = -1;
					}
				}
			}
			SetBarSizes();

			// Detaching both handlers lets the next SetChangeBarSizeEvent call start a fresh
			// animation with its own sender.
			if(done)
			{
				if(sender != null)
				{
					sender.EndBarGraph();
				}
				ChangeBarSizeEvent -= ChangeBarSizes;
				OnUpdateEvent -= UpdateBarSizes;
			}
		}

		protected override void Update ()
		{
			base.Update ();
			// For vertical bars, bar i lives in cell "Cell(i+1,0)"; otherwise in "Cell(n-1,i)"
			// where n is the count of columnSizes, skipped while that count is zero.
			if(orientation == Orientation.Up || orientation == Orientation.Down)
			{
				for(int i = 0; i < values.Length; i ++)
				{
					// The cell lookup is not null-checked, so the Table's cells must already
					// exist.
					bar = getSubWindowByName("Cell(" + (i+1) +",0)").getSubWindowByName("Bar" + i);
					if(bar == null)
					{
						bar = cuiWindow.makeWindow(getSubWindowByName("Cell(" + (i+1) +",0)"), "Bar" + i);
						bar.Background = cuiGraphicControl.makeGraphicControl(bar, BarResource, bar.Name);
					}
					// Thickness comes from barWidths and length starts full until SetBarSizes
					// replaces it from values; barWidths must be at least as long as values.
					bar.RelativeSize = new Vector2f(barWidths[i], 1);
					bar.RelativePos = new Vector2f(0, 0);

					bar.Background.RelativeSize = new Vector2f(1, 1);

					bars[i] = bar;
				}
			}
			else
			{
				if(columnSizes.Length > 0)
				{
					for(int i = 0; i < values.Length; i ++)
					{
						bar = getSubWindowByName("Cell(" + (columnSizes.Length - 1) + "," + i +")").getSubWindowByName("Bar" + i);
						if(bar == null)
						{
							bar = cuiWindow.makeWindow(getSubWindowByName("Cell(" + (columnSizes.Length - 1) + "," + i +")"), "Bar" + i);
							bar.Background = cuiGraphicControl.makeGraphicControl(bar, BarResource, bar.Name);
						}
						bar.RelativeSize = new Vector2f(1, barWidths[i]);
						bar.RelativePos = new Vector2f(0, 0);

						bar.Background.RelativeSize = new Vector2f(1, 1);

						bars[i] = bar;
					}
				}
			}
			SetBarSizes();
			OnUpdateEvent -= Update;
		}

		/// <summary>
		/// Passes the shared arrays themselves, so ChangeBarSizes' writes to barID land in barI.
		/// </summary>
		void UpdateBarSizes()
		{
			if(ChangeBarSizeEvent != null)
			{
				ChangeBarSizeEvent(barI, val, upf, senderC);
			}
		}
	}
}
