/*
 * Implements IKsnStateChangeHandler with empty methods, so state and segment change notifications
 * are accepted and ignored.
 */
using Enterprise.AI.Interfaces;

namespace Enterprise.Containers
{
	public class NullKsnStateChangeHandler : IKsnStateChangeHandler
	{
		public void KsnStateChanged( bool isInLimitedState )
		{
		}

		public void KsnSegmentChanged( string oldSegmentName, string newSegmentName, bool needToNotifyUser )
		{
		}
	}
}
