using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using RennoNor.DNA.Common;

namespace RennoNor.DNA.DNALib
{
    /// <summary>
    /// A command waiting for its reply: DDPServer resends sendData when DelayTime, counted down
    /// in one-second ticks, runs out, and gives up after the second resend.
    /// </summary>
    public class RecordObj
    {
        public ushort Sequence;
        public KeyValuePair<IPEndPoint, byte[]> sendData;
        public int DelayTime = 10;
        public int ResendTimes = 0;

        public RecordObj(ushort sequence, KeyValuePair<IPEndPoint, byte[]> pair)
        {
            this.Sequence = sequence;
            this.sendData = pair;
        }
    }

    /// <summary>
    /// Runs each received packet's parsing on a thread of its own, with no time limit (the
    /// servers pass -1 or no timeout). StopThreadList aborts every task still running.
    /// </summary>
    public class ThreadManager
    {
        private static List<Thread> threadList = new List<Thread>();

        public static void QueueUserWorkItem(ThreadTask task, KeyValuePair<IPEndPoint, byte[]> info)
        {
            QueueUserWorkItem(task, info, -1);
        }

        public static void QueueUserWorkItem(ThreadTask task, KeyValuePair<IPEndPoint, byte[]> info, int timeout)
        {
            Thread thread = null;
            thread = new Thread(() =>
            {
                try
                {
                    task(info);
                }
                catch (ThreadAbortException)
                {
                }
                catch (Exception ex)
                {
                    ErrorLog.Write(ex);
                }
                finally
                {
                    lock (threadList)
                    {
                        threadList.Remove(thread);
                    }
                }
            });
            thread.IsBackground = true;
            lock (threadList)
            {
                threadList.Add(thread);
            }
            thread.Start();
        }

        public static void StopThreadList()
        {
            lock (threadList)
            {
                foreach (Thread thread in threadList)
                {
                    thread.Abort();
                }
                threadList.Clear();
            }
        }
    }
}
