/*
 * Group name prefixed to the effect IDs, e.g. WelvaDex.touchEffect.
 */
namespace WelvaDex.Core.UI.Effects
{
	public class Constants
	{
		public const string APP_EFFECTS_NAMESPACE = "WelvaDex";
	}
}
