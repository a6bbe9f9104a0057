using System.Collections.Generic;

namespace PullingView
{
    public class Averager
    {
        /// <summary>
        /// Holds at most _size newest readings; sum tracks their total.
        /// </summary>
        Queue<float> values;
        float sum = 0;
        int _size;

        public Averager(int size)
        {
            _size = size;
            values = new Queue<float>(size);

            sum = 0;
        }

        public void Add(float value)
        {
            values.Enqueue(value);
            sum += value;

            if (values.Count > _size)
            {
                float valueToRemove = values.Dequeue();

                sum -= valueToRemove;
            }
        }

        public float GetAverage()
        {
            // Divides by _size, not Count, so until the window fills the result is low: size 4
            // with one reading 8 gives 2.
            return sum / _size;
        }
    }
}
