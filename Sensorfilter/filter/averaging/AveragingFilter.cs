namespace Sensorfilter.filter.averaging
{
    /// <summary>
    /// Sensors likely output their measurements over time,
    /// or over multiple axes (commonly X,Y,Z). In the case of
    /// multi axes output, then any filter that is applied to
    /// one axis, should be applied across the others.
    /// </summary>
    public abstract class AveragingFilter : BaseFilter
    {
        /// <summary>
        /// Default time constant in seconds, used by the parameterless constructors; a public
        /// static field, so changing it affects filters created afterwards.
        /// </summary>
        public static float DEFAULT_TIME_CONSTANT = 0.18f;
        
        protected float timeConstant;
        protected long startTime;
        protected long timestamp;
        protected int count;

        public AveragingFilter()
        {
            timeConstant = DEFAULT_TIME_CONSTANT;
            reset();
        }

        public AveragingFilter(float timeConstant)
        {
            this.timeConstant = timeConstant;
            reset();
        }

        /// <summary>
        /// Set the time constant for smoothing. Larger values make
        /// the filter smoother but slower to respond to input change. A smaller
        /// value makes it more responsive but more susceptible to sensor noise.
        /// </summary>
        /// <param name="timeConstant"></param>
        public abstract void setTimeConstant(float timeConstant);

        public abstract float[] Filter(float[] values);

        /// <summary>
        /// Zeroing startTime makes the next Filter call restart its own sample-rate measurement
        /// from that call.
        /// </summary>
        public virtual void reset()
        {
            startTime = 0;
            timestamp = 0;
            count = 0;
        }
    }
}
