using System;
using System.Collections.Generic;
using Castle.Generics;
using Castle.Units;

namespace Castle
{
	/// <summary>
	/// A draggable button on a track; the button's centre maps to a value between minValue and
	/// maxValue.
	/// </summary>
	public class cuiSlider : cuiGameObjectWindow_Unity3D
	{
		protected cuiButton button;
		protected WindowDragNDrop dragButton;

		protected float minValue;
		protected float maxValue = 100;

		protected float sliderValue;
		
		public ObservableEvent<cuiSlider> onStart = new ObservableEvent<cuiSlider>();
		public ObservableEvent<cuiSlider, float> onSliderValueChange = new ObservableEvent<cuiSlider, float>();
		public ObservableEvent<cuiSlider> onStop = new ObservableEvent<cuiSlider>();

		private bool _ReadOnly = false;
		
		protected cuiSlider(cuiWindow parent, string name) : base(parent, null, name)
		{
			// The button can only be found or made once children exist, so creation waits for the
			// first update and then unsubscribes.
			OnUpdateEvent += createButton;
			OnSizeEvent += handleSizeEvent;
		}//end constructor

		/// <summary>
		/// Registers the function that creates type cuiSlider to the cuiFactory.
		/// This will allow the cuiSlider creation in data driven scripts / files.
		/// </summary>
		public static void registerFactoryMethod()
		{
			cuiFactory.addMakeTypeFunction(
				"cuiSlider",
				new cuiFactory.MakeWindowType(makeCuiSlider)
				);
		}//end registerFactoryMethod

		/// <summary>
		/// create a cuiSlider object with the associated parent based on a WindowDataType name, attributes, and xml children.
		/// </summary>
		/// <returns>A cuiSlider object with the passed designations.</returns>
		/// <param name="name">Name you wish the cuiWindow to have.</param>
		/// <param name="attributes">
		/// the list of the key/value pairs that relate to the different xml attributes of the document.
		/// These pairs get associates as variables names and values to the window object.
		/// </param>
		/// <param name="children">a list of data types that stores the xmlchild nodes attributes.</param>
		/// <param name="parent">after the window instance is constructed, this will be its parent window.</param>
		public static cuiSlider makeCuiSlider(
			string name = ""
			, List<cuiAttributePair> attributes = null
			, List<cuiWindowDataType> children = null
			, cuiWindow parent = null
			)
		{

			cuiSlider result = new cuiSlider(parent, name);
			if (attributes != null)
				result.setWindowDataAttributes(attributes);
			return result;
		}//end makeCuiSlider

		private void handleSizeEvent(cuiWindow sender = null)
		{
			updateButton();
		}//end handleSizeEvent
		
		protected virtual void createButton()
		{
			// A child named "Button" from layout data is reused; otherwise one is made at 0.23 by
			// 0.73 of the slider.
			button = getWindowByName("Button") as cuiButton;
			if (button == null)
			{
				button = cuiButton.makeButton(this, string.Empty, "Button");
				button.RelativeSize = new Vector2f(.23f, .73f);
			}//end if
			dragButton = new WindowDragNDrop(button,this,false);
			dragButton.onStart += fire_onStart;
			dragButton.onStop += fire_onStop;
			dragButton.onMove += fire_onValueChange;

			// ReadOnly may have been set from attributes before dragButton existed, and its setter
			// only forwards when dragButton is not null.
			dragButton.Disable = ReadOnly;

			// Re-running the setter clamps the stored value to the current bounds and places the
			// button.
			SliderValue = SliderValue;

			updateButton();
			// Calling this through the Button getter also removes the handler, so the later update
			// does not build a second drag helper.
			OnUpdateEvent -= createButton;
		}//end createButton

		public cuiButton Button
		{
			get
			{
				if (button == null)
					createButton();
				return button;
			}//end get
		}//end Property Button
			
		public float MinValue
		{
			set
			{
				minValue = value;
				// Bounds are not checked against each other. Raising Min above the value pulls the
				// value up, and no change event fires.
				if (sliderValue < minValue) sliderValue = minValue;
				updateButton();
			}//end set
			get { return minValue; }
		}//end Property MinValue

		public float MaxValue
		{
			set
			{
				maxValue = value;
				if (sliderValue > maxValue) sliderValue = maxValue;
				updateButton();
			}//end set
			get { return maxValue; }
		}//end Property MaxValue

		protected void fire_onStart(object obj)
		{
			onStart.fire(this);
		}//end fire_onStart

		protected void fire_onValueChange(object obj)
		{
			// Written to the field, not the setter, so the button is not repositioned while it is
			// being dragged; calculateValue already clamps.
			sliderValue = calculateValue();
			onSliderValueChange.fire(this, SliderValue);
		}//end fire_onValueChange

		protected void fire_onStop(object obj)
		{
			onStop.fire(this);
		}//end fire_onStop

		/// <summary>
		/// Setting the value in code never raises onSliderValueChange; only drag moves do.
		/// </summary>
		public float SliderValue
		{
			set
			{
				sliderValue = value;
				if (sliderValue < minValue) sliderValue = minValue;
				if (sliderValue > maxValue) sliderValue = maxValue;
				updateButton();
			}//end set
			get { return sliderValue; }
		}//end Property SliderValue

		public bool ReadOnly
		{
			get
			{
				return _ReadOnly;
			}//end get
			set
			{
				_ReadOnly = value;
				if (dragButton != null)
					dragButton.Disable = _ReadOnly;
			}//end set
		}//end ReadOnly

		protected virtual float calculateValue()
		{
			float value = SliderValue;
			if (button != null)
			{
				// The button centre is scaled to the range. With min 0, max 100, width 200 and a
				// 20-wide button at x 90: centre 100, times 0.5, gives 50. Needs a nonzero width.
				value = minValue + (button.Pos.x + (button.Size.x / 2)) * ((maxValue - minValue) / Size.x);
			}//end if

			if (value < minValue) value = minValue;
			if (value > maxValue) value = maxValue;

			return value;
		}//end calculateValue

		protected virtual void updateButton()
		{
			if (button != null)
			{
				// This is the inverse of calculateValue: for 50 on that slider, 50 / 0.5 - 10 =
				// 90. Max must differ from Min, since their difference is a divisor.
				button.Pos = new Vector2i((sliderValue - minValue) / ((maxValue - minValue) / Size.x) - (button.Size.x / 2), button.Pos.y);
			}
		}//end updateButton

		//////////
		// I/O Methods
		//////////
		public override List<cuiAttributePair> getWindowDataAttributes()
		{
			List<cuiAttributePair> RetList = base.getWindowDataAttributes();
			RetList.Add(cuiFactory.makeAttr("Min", minValue.ToString()));
			RetList.Add(cuiFactory.makeAttr("Max", maxValue.ToString()));
			RetList.Add(cuiFactory.makeAttr("SliderValue", SliderValue.ToString()));
			// bool.ToString gives "True" or "False", which bool.Parse reads back regardless of
			// case.
			RetList.Add(cuiFactory.makeAttr("ReadOnly", ReadOnly.ToString()));

			return RetList;
		}//end getWindowDataAttributes

		public override void setWindowDataAttributes(List<cuiAttributePair> attributes)
		{
			base.setWindowDataAttributes(attributes);
			// Min and Max go to the fields without clamping or moving the button. SliderValue
			// clamps against the bounds already read, so Min and Max must precede it, as
			// getWindowDataAttributes writes them.
			foreach (cuiAttributePair ap in attributes)
			{
				if (ap.Key == "Min")
				{
					minValue = Convert.ToSingle(ap.value);
				}//end if
				if (ap.Key == "Max")
				{
					maxValue = Convert.ToSingle(ap.value);
				}//end if
				if (ap.Key == "SliderValue")
				{
					SliderValue = Convert.ToSingle(ap.value);
				}//end if
				if (ap.Key == "ReadOnly")
				{
					ReadOnly = bool.Parse(ap.value);
				}//end if
			}//end foreach
		}//end setWindowAttributes

		public override Type getUnityType()
		{
			// GetType returns the runtime type, so each subclass reports itself.
			return GetType();
		}//end getUnityType
	}//end cuiSlider

	public class cuiSliderHorizontal : cuiSlider
	{
		protected cuiSliderHorizontal(cuiWindow parent, string name)
			: base(parent, name)
		{}//end constructor
		
		/// <summary>
		/// Registers the function that creates type cuiSliderHorizontal to the cuiFactory.
		/// This will allow the Horizontal cuiSlider creation in data driven scripts / files.
		/// </summary>
		public static new void registerFactoryMethod()
		{
			cuiFactory.addMakeTypeFunction(
				"cuiSliderHorizontal",
				new cuiFactory.MakeWindowType(makeCuiSliderHorizontal)
				);
		}//end registerFactoryMethod
		
		/// <summary>
		/// create a cuiSliderHorizontal object with the associated parent based on a WindowDataType name, attributes, and xml children.
		/// </summary>
		/// <returns>A cuiSliderHorizontal object with the passed designations.</returns>
		/// <param name="name">Name you wish the cuiWindow to have.</param>
		/// <param name="attributes">
		/// the list of the key/value pairs that relate to the different xml attributes of the document.
		/// These pairs get associates as variables names and values to the window object.
		/// </param>
		/// <param name="children">a list of data types that stores the xmlchild nodes attributes.</param>
		/// <param name="parent">after the window instance is constructed, this will be its parent window.</param>
		public static cuiSliderHorizontal makeCuiSliderHorizontal(
			string name = ""
			, List<cuiAttributePair> attributes = null
			, List<cuiWindowDataType> children = null
			, cuiWindow parent = null
			)
		{
			cuiSliderHorizontal result = new cuiSliderHorizontal(parent, name);
			if (attributes != null)
				result.setWindowDataAttributes(attributes);
			return result;
		}//end makeCuiSliderHorizontal

		protected override void createButton()
		{
			base.createButton();
			// Locking Y keeps the button on its row; the value follows its horizontal centre.
			dragButton.LockY = true;
		}//end createButton

		protected override float calculateValue()
		{
			float value = SliderValue;
			if (button != null)
			{
				value = minValue + (button.Pos.x + (button.Size.x / 2)) * ((maxValue - minValue) / Size.x);
			}//end if
			
			if (value < minValue) value = minValue;
			if (value > maxValue) value = maxValue;
			
			return value;
		}//end calculateValue

		protected override void updateButton()
		{
			if (button != null)
			{
				// Same mapping as the base, multiplying before dividing.
				button.Pos = new Vector2i((sliderValue - minValue) * Size.x / (maxValue - minValue) - (button.Size.x / 2), button.Pos.y);
			}//end if
		}//end updateButton

		public override Type getUnityType()
		{
			return GetType();
		}//end getUnityType
	}//end cuiSliderHorizontal

	public class cuiSliderVertical : cuiSlider
	{
		protected cuiSliderVertical(cuiWindow parent, string name)
			: base(parent, name)
		{}//end constructor
		
		/// <summary>
		/// Registers the function that creates type cuiSliderVertical to the cuiFactory.
		/// This will allow the Vertical cuiSlider creation in data driven scripts / files.
		/// </summary>
		public static new void registerFactoryMethod()
		{
			cuiFactory.addMakeTypeFunction(
				"cuiSliderVertical",
				new cuiFactory.MakeWindowType(makeCuiSliderVertical)
				);
		}//end registerFactoryMethod
		
		/// <summary>
		/// create a cuiSliderVertical object with the associated parent based on a WindowDataType name, attributes, and xml children.
		/// </summary>
		/// <returns>A cuiSliderVertical object with the passed designations.</returns>
		/// <param name="name">Name you wish the cuiWindow to have.</param>
		/// <param name="attributes">
		/// the list of the key/value pairs that relate to the different xml attributes of the document.
		/// These pairs get associates as variables names and values to the window object.
		/// </param>
		/// <param name="children">a list of data types that stores the xmlchild nodes attributes.</param>
		/// <param name="parent">after the window instance is constructed, this will be its parent window.</param>
		public static cuiSliderVertical makeCuiSliderVertical(
			string name = ""
			, List<cuiAttributePair> attributes = null
			, List<cuiWindowDataType> children = null
			, cuiWindow parent = null
			)
		{
			cuiSliderVertical result = new cuiSliderVertical(parent, name);			
			if (attributes != null)
				result.setWindowDataAttributes(attributes);
			return result;
		}//end makeCuiSliderVertical

		protected override void createButton()
		{
			base.createButton();
			// Locking X keeps the button in its column; the value follows the button's vertical
			// centre over Size.y.
			dragButton.LockX = true;
		}//end createButton

		protected override float calculateValue()
		{
			float value = SliderValue;
			if (button != null)
			{
				value = minValue + (button.Pos.y + (button.Size.y / 2)) * ((maxValue - minValue) / Size.y);
			}//end if
			
			if (value < minValue) value = minValue;
			if (value > maxValue) value = maxValue;
			
			return value;
		}//end calculateValue

		protected override void updateButton()
		{
			if (button != null)
			{
				button.Pos = new Vector2i(button.Pos.x, (sliderValue - minValue) * Size.y / (maxValue - minValue) - (button.Size.y / 2));
			}//end if
		}//end updateButton

		public override Type getUnityType()
		{
			return GetType();
		}//end getUnityType
	}//end cuiSliderVertical
}//end Castle
