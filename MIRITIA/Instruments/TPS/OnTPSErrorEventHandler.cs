/*
 * Callback signature that passes one error message string to its handler.
 */
namespace MIRITIA.Instruments.TPS
{
	public delegate void OnTPSErrorEventHandler(string sError);
}
