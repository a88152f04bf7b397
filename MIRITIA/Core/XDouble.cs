namespace MIRITIA.Core
{
    /// <summary>
    /// A double that may have no value: IsValue tells whether Value holds one.
    /// </summary>
    public struct XDouble
    {
        public double Value;
        public bool IsValue;

        public void Reset()
        {
            Value = 0.0;
            IsValue = false;
        }
    }
}
