// Stand-in for the Carbon engine's profiler logging (Carbon.Core.Utility.Profiler): the service knows the active
// profilers; logging a profiler opens a logger for it, which stays open until logging ends.
using System.Collections.Generic;
using Carbon.Core.Collections;

namespace Carbon.Core.Utility.Profiler
{
    public class CarbonProfilerBase
    {
        public string Name { get; }

        public CarbonProfilerBase(string name)
        {
            Name = name;
        }
    }

    public sealed class ProfilerLogger
    {
        public CarbonProfilerBase Profiler { get; }

        internal ProfilerLogger(CarbonProfilerBase profiler)
        {
            Profiler = profiler;
        }
    }

    public sealed class CarbonProfilerLoggerService
    {
        private readonly List<CarbonProfilerBase> mProfilers = new List<CarbonProfilerBase>();

        private readonly List<ProfilerLogger> mOpenLoggers = new List<ProfilerLogger>();

        public void AddProfiler(CarbonProfilerBase profiler)
        {
            mProfilers.Add(profiler);
        }

        public bool IsLogging(CarbonProfilerBase profiler)
        {
            return mOpenLoggers.Exists(logger => logger.Profiler == profiler);
        }

        public void GetActiveProfilers(Collection<CarbonProfilerBase> profilers)
        {
            profilers.Clear();
            foreach (var profiler in mProfilers)
                profilers.Add(profiler);
        }

        public void BeginLoggingProfilersData(Collection<CarbonProfilerBase> profilers, Collection<ProfilerLogger> loggers)
        {
            foreach (var profiler in profilers)
            {
                var logging = false;
                foreach (var logger in loggers)
                    logging |= logger.Profiler == profiler;
                if (!logging)
                {
                    var logger = new ProfilerLogger(profiler);
                    loggers.Add(logger);
                    mOpenLoggers.Add(logger);
                }
            }
        }

        public void EndLoggingProfilersData(Collection<ProfilerLogger> loggers)
        {
            foreach (var logger in loggers)
                mOpenLoggers.Remove(logger);
            loggers.Clear();
        }
    }
}
