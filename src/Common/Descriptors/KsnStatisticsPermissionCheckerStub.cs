/*
 * A stub permission checker that answers every statistic query with the single flag given at
 * construction, so every statistic ID is allowed or every one is denied.
 */
using Enterprise.AI.Interfaces;

namespace Enterprise.Containers
{
    public sealed class KsnStatisticsPermissionCheckerStub : IKsnStatisticsPermissionChecker
    {
        private readonly bool _isStatisticsAllowed;

        public KsnStatisticsPermissionCheckerStub(bool isStatisticsAllowed)
        {
            _isStatisticsAllowed = isStatisticsAllowed;
        }

        public bool IsStatisticAllowed(uint statisticId)
        {
            return _isStatisticsAllowed;
        }
    }
}
