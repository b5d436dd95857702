/*
 * Pairs total and per-frame elapsed time, built from TimeSpan ticks of 100 nanoseconds each.
 */
namespace ZENRITIX.Framework.Graphics;

public struct RenderTime
{
	public System.TimeSpan TotalTime;
	public System.TimeSpan ElapsedTime;

	public RenderTime(long totalTicks, long elapsedTicks)
	{
		this.TotalTime = System.TimeSpan.FromTicks(totalTicks);
		this.ElapsedTime = System.TimeSpan.FromTicks(elapsedTicks);
	}
}
