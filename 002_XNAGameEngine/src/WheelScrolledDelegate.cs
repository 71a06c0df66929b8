namespace XNAGameEngine
{
	/// <summary>
	/// Used by InputListener to notify about wheel scrolls.
	/// </summary>
	public delegate void WheelScrolledHandler( object o, WheelScrolledEventArgs e );
}
