/*
 * Base log task that yields no log entry, treats every pair of LogTasks as equal when sorting, and
 * places any non-LogTask object before itself.
 */
using System;

namespace GARTETRO
{
    public class LogTask : Obnenex.Task, IComparable
    {
        public virtual LogEntry GetLogEntry()
        {
            return null;
        }

        public override string ToString()
        {
            return "LogTask";
        }

        public virtual int CompareTo(object obj)
        {
            if (!(obj is LogTask))
            {
                return 1;
            }
            return 0;
        }
    }
}
