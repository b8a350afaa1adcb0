/*
 * Enumerates the two possible legend filter changes, turning a filter on or off.
 */
namespace CyleTia.Widgets
{
	public enum LegendFilterChange
	{
		TurnOn,
		TurnOff
	};
}
