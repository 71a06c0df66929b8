using System.Linq;

namespace XNAGameEngine
{
	/// <summary>
	/// Interface for an object which is created by the initialization of
	/// data from a source object.
	/// </summary>
	public interface IInitializableFrom<T>
	{
		/// <summary>
		/// Copies the state of this object from src.
		/// </summary>
		void InitializeFrom( T src );
	}
}
