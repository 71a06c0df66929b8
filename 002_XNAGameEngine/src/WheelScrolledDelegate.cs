namespace XNAGameEngine
{
	/// <summary>
	/// Used by MouseManager to notify about wheel scrolls.
	/// </summary>
	public delegate void WheelScrolledHandler( object o, WheelScrolledEventArgs e );
}
