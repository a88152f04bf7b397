/*
 * Defines a callback type that hands a single depth value, as a double, to its handler.
 */
namespace MIRITIA.Instruments.Locator
{
	public delegate void EventHandler_LocatorGetDepthData(double depth);
}
