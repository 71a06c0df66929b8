namespace XNAGameEngine
{
	/// <summary>
	/// Used by InputListener to notify about mouse clicks.
	/// </summary>
	public delegate void MouseClickHandler( object o, MouseClickEventArgs e );
}
