/*
 * Declares the handler signature that receives a sender and WorkQueue<T>.EnqueueEventArgs.
 */
using SysaLix.EVSLib.ConcurrentCollection;
using SysaLix.Log;

namespace SysaLix.EVSLib.Common
{
    public delegate void UserWorkEventHandler<T>(object sender, WorkQueue<T>.EnqueueEventArgs e);
}
