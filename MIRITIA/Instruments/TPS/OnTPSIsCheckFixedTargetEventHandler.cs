/*
 * Parameterless callback signature whose handler returns a bool answer to the caller.
 */
namespace MIRITIA.Instruments.TPS
{
	public delegate bool OnTPSIsCheckFixedTargetEventHandler();
}
