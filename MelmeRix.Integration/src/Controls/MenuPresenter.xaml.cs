/*
 * A slide-in menu whose whole state is one value, OpenOffset, kept between 0 (closed) and 1
 * (open). Every change to it recomputes MenuOffset and the two mutually opposite flags, and all
 * three are inherited by child elements for use by the markup. OpenMenu and CloseMenu play the
 * show or hide animation found on Loaded, then set the end value and remove the animation.
 * Horizontal drags move the offset by the drag as a fraction of the menu border's width, and on
 * release the menu snaps open at 0.5 or more and closed below that. On load, outside design mode,
 * the menu opens and closes again after a second unless the pointer is over it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using MelmeRix.Windows;
using MelmeRix.Windows.Media.Animation;

namespace MelmeRix.Integration.Controls
{
    public partial class MenuPresenter
    {
        /// <summary>
        /// Defaults to 0 (closed); the coerce callback bounds every value before the change
        /// callback updates the derived read-only properties.
        /// </summary>
        public static readonly DependencyProperty OpenOffsetProperty =
            DependencyProperty.Register(
                                        nameof(OpenOffset),
                                        typeof(double),
                                        typeof(MenuPresenter),
                                        new FrameworkPropertyMetadata(
                                                                      0.0,
                                                                      FrameworkPropertyMetadataOptions.Inherits,
                                                                      OnOpenOffsetPropertyChanged,
                                                                      OnCoerceOpenOffsetProperty));

        /// <summary>
        /// Default true agrees with the default OpenOffset of 0.
        /// </summary>
        private static readonly DependencyPropertyKey IsOffsetZeroPropertyKey =
            DependencyProperty.RegisterReadOnly(
                                                nameof(IsOffsetZero),
                                                typeof(bool),
                                                typeof(MenuPresenter),
                                                new FrameworkPropertyMetadata(
                                                                              true,
                                                                              FrameworkPropertyMetadataOptions
                                                                              .Inherits));

        public static readonly DependencyProperty IsOffsetZeroProperty = IsOffsetZeroPropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey IsOffsetNonZeroPropertyKey =
            DependencyProperty.RegisterReadOnly(
                                                nameof(IsOffsetNonZero),
                                                typeof(bool),
                                                typeof(MenuPresenter),
                                                new FrameworkPropertyMetadata(
                                                                              false,
                                                                              FrameworkPropertyMetadataOptions
                                                                              .Inherits));

        public static readonly DependencyProperty IsOffsetNonZeroProperty =
            IsOffsetNonZeroPropertyKey.DependencyProperty;

        /// <summary>
        /// Default -1 equals the default offset 0 minus 1, so the initial values describe a closed
        /// menu.
        /// </summary>
        private static readonly DependencyPropertyKey MenuOffsetPropertyKey =
            DependencyProperty.RegisterReadOnly(
                                                nameof(MenuOffset),
                                                typeof(double),
                                                typeof(MenuPresenter),
                                                new FrameworkPropertyMetadata(
                                                                              -1.0,
                                                                              FrameworkPropertyMetadataOptions
                                                                              .Inherits));

        public static readonly DependencyProperty MenuOffsetProperty = MenuOffsetPropertyKey.DependencyProperty;

        /// <summary>
        /// Both stay null until OnThisLoaded, or if the resource is missing or is not a
        /// DoubleAnimation.
        /// </summary>
        private DoubleAnimation _ShowMeAnimation;
        private DoubleAnimation _HideMeAnimation;

        public MenuPresenter()
        {
            InitializeComponent();
        }

        public double OpenOffset
        {
            get { return (double) GetValue(OpenOffsetProperty); }
            set { SetValue(OpenOffsetProperty, value); }
        }

        private static void OnOpenOffsetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var menu = d as MenuPresenter;
            if (menu == null) return;
            var newOffset = e.NewValue.As(0.0);
            // Shifts 0..1 into -1..0; for example, an offset of 0.25 gives -0.75, and a fully open
            // menu gives 0.
            menu.MenuOffset                    = newOffset - 1.0;
            // Only an exact 0.0 counts as zero; the non-zero flag is always set to the negation,
            // so the two flags never agree.
            menu.IsOffsetNonZero = !(menu.IsOffsetZero = newOffset == 0.0);
        }

        private static object OnCoerceOpenOffsetProperty(DependencyObject d, object basevalue)
        {
            // Passes the base value through EnsureBetween(0.0, 1.0), so drag arithmetic can
            // overshoot without leaving the range.
            return basevalue.As(0.0)
                            .EnsureBetween(0.0, 1.0);
        }

        public bool IsOffsetZero
        {
            get { return (bool) GetValue(IsOffsetZeroProperty); }
            private set { SetValue(IsOffsetZeroPropertyKey, value); }
        }

        public bool IsOffsetNonZero
        {
            get { return (bool) GetValue(IsOffsetNonZeroProperty); }
            private set { SetValue(IsOffsetNonZeroPropertyKey, value); }
        }

        public double MenuOffset
        {
            get { return (double) GetValue(MenuOffsetProperty); }
            private set { SetValue(MenuOffsetPropertyKey, value); }
        }

        public async void OpenMenu()
        {
            // After the animation finishes, the offset is set to 1 and the animation is removed,
            // because an animation that holds its end value overrides a local value; later drags
            // could not move the menu otherwise.
            await this.AnimateAsync(OpenOffsetProperty,
                                    _ShowMeAnimation);
            OpenOffset = 1.0;
            BeginAnimation(OpenOffsetProperty, null);
        }

        private async void CloseMenu()
        {
            // Same sequence as OpenMenu, ending at 0.
            await this.AnimateAsync(OpenOffsetProperty,
                                    _HideMeAnimation);
            OpenOffset = 0.0;
            BeginAnimation(OpenOffsetProperty, null);
        }

        private void OnMenuButtonClick(object sender,
                                       RoutedEventArgs e)
        {
            CloseMenu();
        }

        private void OnMenuBackdropBorderMouseDown(object sender,
                                                   MouseButtonEventArgs e)
        {
            CloseMenu();
        }

        private void OnThisLoaded(object sender,
                                  RoutedEventArgs e)
        {
            // TryFindResource yields null for a missing key, and the as cast yields null for any
            // other type.
            _ShowMeAnimation = TryFindResource("ShowMeAnimation") as DoubleAnimation;
            _HideMeAnimation = TryFindResource("HideMeAnimation") as DoubleAnimation;
            if (!EnvironmentInfo.IsInDesignMode)
            {
                // Queued at ApplicationIdle priority, so the opening runs after higher-priority
                // dispatcher work.
                Dispatcher.Invoke(async () =>
                                  {
                                      OpenMenu();
                                      await 1.Seconds();
                                      // A pointer over the menu border after the one-second wait
                                      // keeps the menu open.
                                      if (!MenuBorder.IsMouseOver)
                                          CloseMenu();
                                  },
                                  DispatcherPriority.ApplicationIdle);
            }
        }

        private void OnManipulationStarting(object sender,
                                            ManipulationStartingEventArgs e)
        {
            // Translations are measured relative to this control, and only horizontal movement is
            // tracked.
            e.ManipulationContainer = this;
            e.Mode                  = ManipulationModes.TranslateX;
            e.Handled = true;
        }

        private void OnManipulationDelta(object sender,
                                         ManipulationDeltaEventArgs e)
        {
            // Stops any running animation first; otherwise its held value would override the
            // offset set by the drag.
            this.BeginAnimation(OpenOffsetProperty, null);
            // The pixel step becomes a fraction of the border width and is bounded to plus or
            // minus 1: for a width of 300, a 60-pixel drag adds 0.2. Coercion then keeps the sum
            // in 0..1.
            OpenOffset += (e.DeltaManipulation.Translation.X / MenuBorder.ActualWidth).EnsureBetween(-1, 1);
            e.Handled = true;
        }

        private void OnManipulationCompleted(object sender,
                                             ManipulationCompletedEventArgs e)
        {
            e.Handled = true;
            // 0.6 opens and 0.3 closes; an offset of exactly 0 or 1 is already at rest, so the
            // event is marked unhandled again.
            if (OpenOffset >= 0.5 && OpenOffset < 1)
            {
                OpenMenu();
                return;
            }

            if (OpenOffset < 0.5 && OpenOffset > 0)
            {
                CloseMenu();
                return;
            }

            e.Handled = false;
        }

        private void OnManipulationInertiaStarting(object sender,
                                                   ManipulationInertiaStartingEventArgs e)
        {
            // A low deceleration lets a flick keep moving the menu, because inertia keeps raising
            // delta events.
            e.TranslationBehavior.DesiredDeceleration = 0.1;
            e.Handled = true;
        }

        private void OnPreviewTouchDown(object sender,
                                        TouchEventArgs e)
        {
            // Only traces the touch position; it does not affect handling.
            System.Diagnostics.Trace.WriteLine("MenuPresenter.OnPreviewTouchDown: " + e.GetTouchPoint(this).Position);
        }

        internal bool InterestedInTouch(TouchPoint point)
        {
            // The touch area is an 80-wide strip the full height of the control, placed at the
            // menu's current edge: for a width of 300, it starts at x 0 when closed and at x 300
            // when open.
            return point.Bounds.IntersectsWith(new Rect(MenuBorder.ActualWidth * OpenOffset, 0, 80, ActualHeight));
        }

        internal void Delta(double delta)
        {
            // Same as OnManipulationDelta, but for a raw pixel delta supplied by the caller.
            this.BeginAnimation(OpenOffsetProperty, null);
            OpenOffset += (delta / MenuBorder.ActualWidth).EnsureBetween(-1, 1);
        }

        internal void End()
        {
            // Same snap rule as OnManipulationCompleted; at exactly 0 or 1 nothing happens.
            if (OpenOffset >= 0.5 && OpenOffset < 1)
            {
                OpenMenu();
                return;
            }

            if (OpenOffset < 0.5 && OpenOffset > 0)
            {
                CloseMenu();
            }
        }
    }
}
