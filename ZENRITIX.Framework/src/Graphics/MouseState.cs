/*
 * Holds a snapshot of the mouse position, button states and wheel delta; its setters are internal,
 * so only this assembly updates it, and every button starts Up.
 */
namespace ZENRITIX.Framework.Graphics;

public class MouseState
{
	public System.Windows.Point Position { get; internal set; }
	public MouseButtonState LeftButton { get; internal set; } = MouseButtonState.Up;
	public MouseButtonState MiddleButton { get; internal set; } = MouseButtonState.Up;
	public MouseButtonState RightButton { get; internal set; } = MouseButtonState.Up;
	public int WheelDelta { get; internal set; }
	
	public MouseState()
	{
	}
}
