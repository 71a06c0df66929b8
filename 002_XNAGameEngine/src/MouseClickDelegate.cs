namespace XNAGameEngine
{
	/// <summary>
	/// Used by MouseManager to notify about mouse clicks.
	/// </summary>
	public delegate void MouseClickHandler( object o, MouseClickEventArgs e );
}
