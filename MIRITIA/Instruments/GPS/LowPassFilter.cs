using System;

namespace MIRITIA.Instruments.GPS
{
    /// <summary>
    /// Smoothing of the bubble's sensor axes with a noise band: per axis, a change smaller than
    /// dLow is mostly noise and moves the output by a tenth of it, a change larger than dHigh is
    /// followed at once, and one in between moves it in proportion.
    /// </summary>
    internal static class LowPassFilter
    {
        public static float[] Filter(float dLow, float dHigh, float[] input, float[] output)
        {
            float[] result = new float[input.Length];
            for (int i = 0; i < input.Length; i++)
            {
                float dDelta = Math.Abs(input[i] - output[i]);
                float dAlpha;
                if (dDelta < dLow)
                    dAlpha = 0.1f;
                else if (dDelta > dHigh)
                    dAlpha = 1f;
                else
                    dAlpha = 0.1f + 0.9f * (dDelta - dLow) / (dHigh - dLow);
                result[i] = output[i] + dAlpha * (input[i] - output[i]);
            }
            return result;
        }
    }
}
