using System.Threading;

namespace SysaLix.EVSCore.Project
{
    /// <summary>
    /// Yield counts: parts judged and parts judged NG. Safe to count from several threads.
    /// </summary>
    public class Statistics
    {
        private long _total;
        private long _ngCount;

        public long Total
        {
            get { return Interlocked.Read(ref _total); }
            set { Interlocked.Exchange(ref _total, value); }
        }

        public long NgCount
        {
            get { return Interlocked.Read(ref _ngCount); }
            set { Interlocked.Exchange(ref _ngCount, value); }
        }

        /// <summary>
        /// Counts one more part, NG or not.
        /// </summary>
        public void Increment(bool isNg)
        {
            Interlocked.Increment(ref _total);
            if (isNg)
            {
                Interlocked.Increment(ref _ngCount);
            }
        }
    }
}
