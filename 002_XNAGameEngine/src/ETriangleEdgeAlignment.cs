/*
 * Internal enum with three positions relative to a triangle edge: start, end and opposite.
 */
namespace XNAGameEngine
{
	internal enum ETriangleEdgeAlignment
	{
		Start,
		End,
		Opposite,
	}
}
