namespace Milabex.DSP
{
    /// <summary>A sample of a 1D signal: its position and value.</summary>
    public struct DataPoint1D<T> where T : struct
    {
        public DataPoint1D(int x, T value)
        {
            X = x;
            Value = value;
        }

        public int X { get; private set; }

        public T Value { get; private set; }

        public override string ToString()
        {
            return string.Format("({0}, {1})", X, Value);
        }
    }
}
