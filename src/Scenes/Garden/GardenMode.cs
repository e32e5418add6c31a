/*
 * Starts at Top = 1, so the value zero names no mode.
 */
namespace Scenes.Garden
{
	public enum GardenMode
	{
		Top = 1,
		Edit,
		Transparent,
		Visit
	}
}
