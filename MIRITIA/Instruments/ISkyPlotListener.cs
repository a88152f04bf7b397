using Zenith_Manager_Android.GPS;

namespace MIRITIA.Instruments
{
    /// <summary>
    /// Told by the sky plot which satellite the user touched.
    /// </summary>
    public interface ISkyPlotListener
    {
        void OnSatClick(Satellite satellite);
    }
}
