namespace Agilent.NPIM943X.DCLOnullingNewCalibration.Core.Utility
{
    using System;

    /// <summary>
    /// An inclusive range of allowed values for a property.
    /// </summary>
    public class PropertyLimits<T> where T : IComparable<T>
    {
        private T mMin;
        private T mMax;

        public PropertyLimits(T min, T max)
        {
            this.mMin = min;
            this.mMax = max;
        }

        /// <summary>
        /// Clamps value into [min, max].
        /// </summary>
        public T Clip(T value)
        {
            if (value.CompareTo(this.mMin) < 0)
            {
                return this.mMin;
            }

            return (value.CompareTo(this.mMax) > 0) ? this.mMax : value;
        }
    }
}
