// Stand-in for Rg.Plugins.Popup's animations: the settings of MoveAnimation as the XAML gives them.
// Nothing runs them; a popup appears and goes at once.
using Rg.Plugins.Popup.Enums;

namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions
    {
        Center,
        Left,
        Right,
        Top,
        Bottom,
    }
}

namespace Rg.Plugins.Popup.Animations
{
    /// <summary>
    /// What PopupPage.Animation holds.
    /// </summary>
    public interface IPopupAnimation
    {
        uint DurationIn { get; }

        uint DurationOut { get; }
    }

    public class MoveAnimation : IPopupAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; } = MoveAnimationOptions.Bottom;

        public MoveAnimationOptions PositionOut { get; set; } = MoveAnimationOptions.Bottom;

        public uint DurationIn { get; set; } = 300;

        public uint DurationOut { get; set; } = 300;

        public bool HasBackgroundAnimation { get; set; } = true;
    }
}
