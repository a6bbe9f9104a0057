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
            // Divides by the readings held, so before the window fills it is the mean of those:
            // size 4 with one reading 8 gives 8. No reading yet gives 0.
            return sum / System.Math.Max(values.Count, 1);
        }
    }
}
