/*
 * Callback signature that takes one double named dHA and returns a bool result.
 */
namespace MIRITIA.Instruments.TPS
{
	public delegate bool OnTPSCheckFixedTargetEventHandler(double dHA);
}
