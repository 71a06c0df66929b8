namespace XNAGameEngine
{
	/// <summary>
	/// Used by TextConsole to notify about new input lines.
	/// </summary>
	public delegate void LineInputHandler( object o, LineInputEventArgs e );
}
