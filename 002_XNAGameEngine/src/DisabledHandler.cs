/*
 * Event delegate taking a sender object and EventArgs, the standard .NET handler shape.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace XNAGameEngine
{
    public delegate void DisabledHandler(object o, EventArgs e);
}
