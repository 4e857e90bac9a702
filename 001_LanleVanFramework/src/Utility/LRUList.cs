namespace LanleVan.Framework.Utility
{
    //Thread unsafe LRU List
    public class LRUList<T>
    {
        /// <summary>
        /// Length is zero before the first Add, so Get needs at least one item.
        /// </summary>
        public int Length { get; private set; }

        private int usedHistory = 0;
        private int nextIndex = 0;

        private T[] list;
        private int start = 0;
        private int end = 0;

        //Create an LRUList with a maximum of maxLength items
        public LRUList(int maxLength)
        {
            // maxLength must be at least 1, since Add takes the index modulo the capacity.
            list = new T[maxLength];
        }

        //Restore the LRU to a default state
        public void Clear()
        {
            usedHistory = 0;
            nextIndex = 0;
            start = 0;
            end = 0;
            Length = 0;
            list = new T[list.Length];
        }

        public void Add(T item)
        {
            //Keep track of the number of items we have
            if (usedHistory < list.Length)
            {
                list[usedHistory] = item;
                usedHistory += 1;
                Length = usedHistory;
            }
            else
                Length = list.Length; //to prevent accessing empty states

            //Circular buffer functionality to make the list last in last out
            int currIndex = nextIndex;
            // While filling, nextIndex equals the slot just written above, so the same slot is
            // written twice.
            list[nextIndex] = item;

            nextIndex = (nextIndex + 1) % list.Length;

            start = 0;
            end = usedHistory - 1;

            // Once full, the newest item sits at end and the oldest right after it. Example:
            // capacity 3 after A, B, C, D gives [D, B, C], start 1, and Get(0) is B.
            if (usedHistory >= list.Length)
            {
                end = currIndex;
                start = (end + 1) % list.Length;
            }
                

        }

        /// <summary>
        /// Get(0) is the oldest item and Get(Length - 1) is the newest.
        /// </summary>
        public T Get(int i)
        {
            int newIndex = (start + i) % Length;
            return list[newIndex];
        }
    }
}
