/*
 * Holds timeouts and options for the out-of-process service facade. The constructor sets the
 * defaults, and setters or object initializers may override them afterward.
 */
using System;

namespace Enterprise.Containers
{
    public class CommonOutprocServiceFacadeSettings
    {
        public CommonOutprocServiceFacadeSettings()
        {
            // Defaults are a 5-minute start timeout, a 1-minute termination timeout and a usage
            // count of 16. A single process controller is used, and auto recovery is off.
            ServiceStartTimeout = TimeSpan.FromMinutes(5);
            ServiceTerminationTimeout = TimeSpan.FromMinutes(1);
            MaxServiceUsageCount = 16;
            UseSingleProcessController = true;
            AutoRecoveryMode = false;
        }

        public TimeSpan ServiceStartTimeout { get; set; }
        public TimeSpan ServiceTerminationTimeout { get; set; }
        public int MaxServiceUsageCount { get; set; }
        public bool UseSingleProcessController { get; set; }

        public bool AutoRecoveryMode { get; set; }
    }
}
