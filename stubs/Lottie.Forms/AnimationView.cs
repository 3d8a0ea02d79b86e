// Stand-in for package Com.Airbnb.Xamarin.Forms.Lottie: a view that plays a Lottie animation file.
using Xamarin.Forms;

namespace Lottie.Forms
{
    /// <summary>
    /// Keeps the animation's name and play state for the host, which draws no frames.
    /// </summary>
    public class AnimationView : View
    {
        public static readonly BindableProperty AnimationProperty =
            BindableProperty.Create(nameof(Animation), typeof(string), typeof(AnimationView));

        public static readonly BindableProperty LoopProperty =
            BindableProperty.Create(nameof(Loop), typeof(bool), typeof(AnimationView), false);

        public static readonly BindableProperty AutoPlayProperty =
            BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(AnimationView), false);

        /// <summary>
        /// Name of the animation's JSON asset.
        /// </summary>
        public string Animation
        {
            get => (string)GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }

        public bool Loop
        {
            get => (bool)GetValue(LoopProperty);
            set => SetValue(LoopProperty, value);
        }

        public bool AutoPlay
        {
            get => (bool)GetValue(AutoPlayProperty);
            set => SetValue(AutoPlayProperty, value);
        }

        public bool IsPlaying { get; private set; }

        public void Play()
        {
            IsPlaying = true;
            OnPropertyChanged(nameof(IsPlaying));
        }
    }
}
