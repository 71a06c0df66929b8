namespace XNAGameEngine
{
	/// <summary>
	/// Used by InputListener to notify about new input lines.
	/// </summary>
	public delegate void LineInputHandler( object o, LineInputEventArgs e );
}
