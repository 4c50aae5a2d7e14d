/*
 * Console demo in which eight concurrent tasks push into a FixedSizeCircleStack of size 5 while
 * one task pops and the main thread prints the contents every 10 ms. Run ends by blocking on
 * Console.ReadLine, so it needs a console host.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace SysaLix.EVSLib.ConcurrentCollection
{
    public class FixedSizeStackTestEntity : IDisposable
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public DateTime Time { get; set; }

        public FixedSizeStackTestEntity(long id, string name, DateTime time)
        {
            Id = id;
            Name = name;
            Time = time;
        }

        /// <summary>
        /// Prints the entry's name, so any disposal of an entry shows up in the output.
        /// </summary>
        public void Dispose()
        {
            Console.WriteLine(Name+" FixedSizeStackTestEntity Dispose……");
        }
    }

    public static class FixedSizeStackTest
    {
        public static void Run()
        {
            Console.WriteLine("=============== FixedSizeStackTest Start =============== ");

            var fixedSizeCircleStack = new FixedSizeCircleStack<FixedSizeStackTestEntity>(5);

            var pushTasksCnt = 8;
            var pushEventsTask = new Task[pushTasksCnt];
            for (var i = 0; i < pushTasksCnt; i++)
            {
                // Task starts are staggered by 5 to 12 ms, and the state argument i+1 names the
                // entries stack_1 to stack_8; for example i = 0 sleeps 5 ms and pushes stack_1.
                Thread.Sleep(i+5);
                pushEventsTask[i] = Task.Factory.StartNew(o =>
                {
                    var testEntity = new FixedSizeStackTestEntity(DateTime.Now.Ticks,$"stack_{o}",DateTime.Now);
                    fixedSizeCircleStack.Push(testEntity);
                    Console.WriteLine("Push Item " + testEntity.Name);
                }, i+1);
            }

            var popTimes = 0;
            var popEventsTask = Task.Factory.StartNew(() =>
            {
                // The condition allows 10001 iterations of 5 ms each, so popping runs for at least
                // about 50 seconds; a null from Pop is printed too.
                while (popTimes <= 10000)
                {
                    var testEntity = fixedSizeCircleStack.Pop();
                    if (testEntity != null)
                    {
                        Console.WriteLine($"FixedSizeStackTestEntity Pop Item {testEntity.Name}");
                    }
                    else
                    {
                        Console.WriteLine("FixedSizeStackTestEntity Pop Item Null");
                    }

                    popTimes++;
                    Thread.Sleep(5);
                }
            });

            // Polls until the pop task ends; the ?. in the loop prints null entries as empty
            // names.
            while (!popEventsTask.IsCompleted)
            {
                Thread.Sleep(10);

                var strings = new StringBuilder();
                foreach (var fixedSizeStackTestEntity in fixedSizeCircleStack)
                {
                    strings.AppendFormat("{0} ", fixedSizeStackTestEntity?.Name);
                }

                Console.WriteLine($"FixedSizeStackTestEntity Push Items:{strings}");
            }

            // The indexer is called with 0, and Any comes from LINQ over the stack's enumeration.
            Console.WriteLine($"FixedSizeStackTestEntity Index 1 Is {fixedSizeCircleStack[0]} {fixedSizeCircleStack.Any()}");

            Console.WriteLine("=============== FixedSizeStackTest Finished =============== ");
            Console.WriteLine();

            Console.ReadLine();
        }
    }

}
