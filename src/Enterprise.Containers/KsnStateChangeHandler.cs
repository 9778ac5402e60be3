/*
 * Holds the KSN state change notifier passed at construction and exposes it through the read-only
 * Notifier property.
 */
using Enterprise.AI.Interfaces;
using Enterprise.Common.Ksn;

namespace Enterprise.Containers
{
    public class KsnStateChangeHandler : IKsnStateChangeHandler
    {
        public KsnStateChangeHandler(string ownerName, IKsnStateChangeNotifier notifier)
        {
            Notifier = notifier;
        }

        public IKsnStateChangeNotifier Notifier { get; }
    }
}
