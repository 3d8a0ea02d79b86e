// Stand-in for package Rg.Plugins.Popup: a popup that slides in from one edge and out to another.
using Rg.Plugins.Popup.Animations.Base;
using Rg.Plugins.Popup.Enums;

namespace Rg.Plugins.Popup.Animations
{
    public class MoveAnimation : BaseAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; }

        public MoveAnimationOptions PositionOut { get; set; }

        /// <summary>
        /// Whether the dimmed background fades in and out with the popup.
        /// </summary>
        public bool HasBackgroundAnimation { get; set; }
    }
}
