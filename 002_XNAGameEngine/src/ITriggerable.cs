/*
 * Receives a named trigger together with a true or false state.
 */
namespace XNAGameEngine
{
	public interface ITriggerable
	{
		void Trigger( string trigger, bool triggerState );
	}
}
