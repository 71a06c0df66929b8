/*
 * Gives an object a settable reference to an ISceneObjectPool.
 */
namespace XNAGameEngine
{
	public interface IPoolableObject
	{
		ISceneObjectPool Pool { get; set; }
	}
}
