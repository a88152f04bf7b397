/*
 * Contract for a float-array filter with a settable time constant and reset.
 */
namespace Sensorfilter.filter
{
    public interface BaseFilter
    {
        float[] Filter(float[] values);
        void setTimeConstant(float timeConstant);
        void reset();
    }
}
