/*
 * Ties a Slider to a video's timeline in seconds. Duration sets the range and Position moves the
 * thumb. A large enough drag writes a new Position back, which a binding can pass on to the
 * player.
 */
using System;
using Xamarin.Forms;

namespace SydaBex.Controls.FormsVideoLibrary
{
    /// <summary>
    /// A Slider in seconds over Duration that follows Position, and sets Position when it is
    /// dragged.
    /// </summary>
    public class PositionSlider : Slider
    {
        public static readonly BindableProperty DurationProperty =
            BindableProperty.Create(nameof(Duration), typeof(TimeSpan), typeof(PositionSlider), TimeSpan.Zero,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    var seconds = ((TimeSpan)newValue).TotalSeconds;
                    // A zero Duration, the default before a video loads, is skipped, so Maximum
                    // stays at its previous value (the Slider default of 1 at first) instead of
                    // collapsing to 0.
                    if (seconds > 0)
                        ((PositionSlider)bindable).Maximum = seconds;
                });

        /// <summary>
        /// Position is two-way by default, so a Position set by a drag reaches the bound source
        /// even when the binding names no mode.
        /// </summary>
        public static readonly BindableProperty PositionProperty =
            BindableProperty.Create(nameof(Position), typeof(TimeSpan), typeof(PositionSlider), TimeSpan.Zero, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                    ((PositionSlider)bindable).Value = ((TimeSpan)newValue).TotalSeconds);

        public PositionSlider()
        {
            // Setting Value from PositionProperty raises ValueChanged too. With Position at 10 s,
            // Value becomes 10, the difference is 0 and nothing happens. A drag to 42.5 differs by
            // 32.5, so Position becomes 42.5 s. Any move of under one second is dropped.
            ValueChanged += (sender, e) =>
            {
                // Only a change the position did not make itself seeks.
                if (Math.Abs(e.NewValue - Position.TotalSeconds) >= 1)
                    Position = TimeSpan.FromSeconds(e.NewValue);
            };
        }

        public TimeSpan Duration
        {
            get => (TimeSpan)GetValue(DurationProperty);
            set => SetValue(DurationProperty, value);
        }

        public TimeSpan Position
        {
            get => (TimeSpan)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }
    }
}
