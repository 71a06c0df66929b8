/*
 * Vertical alignment choices: top, bottom, center, or stretch.
 */
namespace XNAGameEngine
{
	public enum EVerticalAlignment
	{
		Top,
		Bottom,
		Center,
		Stretch,
	}
}
