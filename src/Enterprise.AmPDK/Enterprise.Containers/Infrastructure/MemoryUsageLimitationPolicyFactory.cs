/*
 * Builds the default memory usage policy with a fixed 1700 MB termination limit; its other
 * constructor arguments are constant flags and a zero.
 */
using Enterprise.Common.Services.ServiceProcessManagement;

namespace Enterprise.Containers
{
	public static class MemoryUsageLimitationPolicyFactory
	{
		private const int DefaultTerminationMemoryLimitInMegabytes = 1700;

		public static MemoryUsageLimitationPolicy GetDefaultPolicy( )
		{
			return new MemoryUsageLimitationPolicy( false, 0, DefaultTerminationMemoryLimitInMegabytes, true, false, false );
		}
	}
}
