namespace Sensorfilter.filter.averaging
{
    /// <summary>
    /// Implements a simple smoothing filter at the sacrifice
    /// of a little time lag. In other words, the output
    /// will be the smoothed version of the input over a little time. Generally
    /// as timeConstant goes up, the time lag will increase, and so will
    /// the smoothing.
    /// </summary>
    public class LowPassFilter : AveragingFilter
    {
        /// <summary>
        /// Always three elements, one per axis; the same array is returned by every Filter call and
        /// overwritten in place.
        /// </summary>
        private float[] output;

        public LowPassFilter()
            : base() { 
            timeConstant = DEFAULT_TIME_CONSTANT;
            reset(); 
        }
    
        public LowPassFilter(float timeConstant)
            : base(timeConstant) { 
            this.timeConstant = timeConstant;
            reset(); 
        }

        public override float[] Filter(float[] values)
        {
            if (startTime == 0) startTime = Java.Lang.JavaSystem.NanoTime() ;
            timestamp = Java.Lang.JavaSystem.NanoTime();
            // Average sample period is elapsed seconds divided by samples counted so far. Example:
            // 50 samples over 1 s gives 1/(50/1) = 0.02 s. On the first call count and elapsed
            // time are both 0, so the period is taken as infinite and the first sample passes through.
            float sampleTime = count == 0 ? float.PositiveInfinity : 1 / ((float)count / ((timestamp - startTime) / 1E9f));
            count++;
            // Alpha approaches 1 as the sample period shrinks. Example: 0.18 / (0.18 + 0.02) =
            // 0.9, so each output keeps 90% of its previous value.
            float lowPassAlpha = timeConstant / (timeConstant + sampleTime);

            // Only the first three entries of values are read; a shorter array throws, and extra
            // entries are ignored.
            output[0] = lowPassAlpha * output[0] + (1 - lowPassAlpha) * values[0];
            output[1] = lowPassAlpha * output[1] + (1 - lowPassAlpha) * values[1];
            output[2] = lowPassAlpha * output[2] + (1 - lowPassAlpha) * values[2];

            return output;
        }

        /// <summary>
        /// Set the time constant for smoothing. Larger values make
        /// the filter smoother but slower to respond to input change. A smaller
        /// value makes it more responsive but more susceptible to sensor noise.
        /// </summary>
        /// <param name="timeConstant"></param>
        public override void setTimeConstant(float timeConstant)
        {
            this.timeConstant = timeConstant;
        }

        /// <summary>
        /// Overrides AveragingFilter.reset, so a reset through BaseFilter or AveragingFilter also
        /// clears output; the base constructor already runs it, and both constructors call it again.
        /// </summary>
        public override void reset()
        {
             base.reset();
             output = new float[3];
        }
    }
}
