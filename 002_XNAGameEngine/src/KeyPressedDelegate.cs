namespace XNAGameEngine
{
	/// <summary>
	/// Used by InputListener to notify about key presses.
	/// </summary>
	public delegate void KeyPressedHandler( object o, KeyPressedEventArgs e );
}
