/*
 * Callback signature passing a TPSInstrument and an integer progress value to handlers.
 */
namespace MIRITIA.Instruments.TPS
{
	public delegate void OnTPSProgressEventHandler(TPSInstrument Tps, int iProgress);
}
