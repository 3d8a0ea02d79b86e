/*
 * Three plain enumerations: solid or gradient fill, horizontal or vertical gradient direction, and
 * five orientation values.
 */
namespace WelvaDex.Core.UI.Controls
{
	public enum  BackgroundKind {
		solid,
		gradient
	}
	public enum GradientDirectionKind {
		horizontal,
		vertical
	}
	public enum OrientationValues
	{
		Vertical,
		Horizontal,
		DiagonalUp,
		DiagonalDown,
		Radial
	}
}
