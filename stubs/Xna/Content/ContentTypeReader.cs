// Stand-in for XNA Framework 3.1: ContentTypeReader<T>, the base of the project's asset readers.
// ContentManager.Load<T> finds the subclass for T by reflection and calls Read.
namespace Microsoft.Xna.Framework.Content
{
	public abstract class ContentTypeReader<T>
	{
		protected ContentTypeReader()
		{
		}

		protected internal abstract T Read(ContentReader input, T existingInstance);
	}
}
