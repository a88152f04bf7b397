/*
 * Declares delegate types that take a byte array, return a string, or neither.
 */
namespace Zenith_manager_Android.NTRIP
{
    public delegate void TEventOnCorrections(byte[] data);

    public delegate string TEventOnRequestGGA();

    public delegate void TEventOnReconnecting();
}
