namespace Agilent.Common.MemoryManager
{
    /// <summary>
    /// A view of Count elements of an array, starting at index InnerLowerBound of that array.
    /// </summary>
    public class ArraySegmentEx<T>
    {
        T[] m_array;

        public ArraySegmentEx(T[] array, int offset, int count)
        {
            m_array = array;
            InnerLowerBound = offset;
            Count = count;
        }

        public int InnerLowerBound { get; private set; }
        public int Count { get; private set; }

        public T[] InnerArray()
        {
            return m_array;
        }

        /// <summary>
        /// Element i of the segment, counted from InnerLowerBound.
        /// </summary>
        public T this[int i]
        {
            get { return m_array[InnerLowerBound + i]; }
            set { m_array[InnerLowerBound + i] = value; }
        }
    }
}
