namespace XNAGameEngine
{
	/// <summary>
	/// Used by KeyPressManager to notify about key presses.
	/// </summary>
	public delegate void KeyPressedHandler( object o, KeyPressedEventArgs e );
}
