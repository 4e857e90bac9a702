namespace LanleVan.Framework.Utility
{
    using System;

    // This class implements a circular queue set.  In other words, each call to 'get' will return the current value of the array as well
    // as adjusting the array's index to the next element.  Once the end of the array is reached.  It reset the index to 0.
    // index begins at 0.
    public class CircularQueue<T>
    {
        private T[] elements;
        /// <summary>
        /// Starts at 0, so the first GetNextElement returns the element at index 1, not 0.
        /// </summary>
        private int index = 0;

        /*Constructors*/
        public CircularQueue(int size)
        {
            // A size of zero is allowed here but makes GetNextElement divide by zero.
            elements = new T[size];

            for (int i = 0; i < size; i++)
            {
                elements[i] = default(T);
            }
        }

        public CircularQueue(T[] list)
        {
            if (list == null)            
                throw new ArgumentNullException();
            
            if (list.Length == 0)            
                throw new ArgumentException("The initialization list must not be zero-length.");           

            // Holds the caller's array, so later changes to it show through the queue.
            elements = list;
        }

        public int Count
        {
            get { return elements.Length; }
        }

        /// <summary>
        /// Reads by absolute position and does not move the head.
        /// </summary>
        public T Get(int index)
        {
            return elements[index];
        }

        /*Functions*/
        public T GetNextElement()
        {
            // Wraps from the last element back to 0; example, size 3 gives 1, 2, 0, 1.
            index = (index + 1) % elements.Length;
            return elements[index];
        }

        public T GetHeadElement()
        {
            return elements[index];
        }
    }
}
