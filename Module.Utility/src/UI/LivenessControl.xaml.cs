/*
 * Shows on-screen guidance for a face liveness check, driven by three dependency properties: the
 * requested action, the current yaw angle and the target yaw angle. Each property's change
 * callback updates the named XAML elements directly, setting the visibility of the blink and yaw
 * guides, the instruction text from localized resources, and the horizontal offsets of the
 * transforms. Both yaw callbacks set the curve's rotation by comparing the target and current yaw,
 * so it stays correct whichever of the two changes last. Every angle becomes a horizontal offset
 * through angle * 90 / yawPerPixel.
 */
using Neurotec.Biometrics;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace Module.Utility.UI
{
    /// <summary>
    /// Interaction logic for LivenessControl.xaml
    /// </summary>
    public partial class LivenessControl : UserControl
    {
        List<Line> _yawPointers;
        /// <summary>
        /// Divisor in every angle-to-offset conversion here, where offset = angle * 90 / 35, so 35
        /// degrees gives 90 and -7 gives -18.
        /// </summary>
        private const double yawPerPixel = 35;

        public LivenessControl()
        {
            _yawPointers = new List<Line>();
            InitializeComponent();
        }


        #region Public Property
        /// <summary>
        /// Liveness Behaviors
        /// </summary>
        public static readonly DependencyProperty LivenessActionProperty = DependencyProperty.Register("LivenessAction", typeof(NLivenessAction), typeof(LivenessControl), new FrameworkPropertyMetadata(NLivenessAction.None, LivenessOptionChanged));

        /// <summary>
        /// Gets or sets Liveness type.
        /// </summary>
        public NLivenessAction LivenessAction
        {
            get { return (NLivenessAction)GetValue(LivenessActionProperty); }
            set { SetValue(LivenessActionProperty, value); }
        }
        /// <summary>
        /// Runs after each change of LivenessAction. The checks below are independent and each may
        /// set GuideText, so for an action that none of them match, GuideText keeps its previous
        /// text.
        /// </summary>
        private static void LivenessOptionChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var control = (LivenessControl)dependencyObject;

            // None hides the whole control, and any other value shows it.
            if (control.LivenessAction == NLivenessAction.None)
                control.Visibility = Visibility.Hidden;
            else
                control.Visibility = Visibility.Visible;

            // Blink is tested as a flag, so it matches any combined value that includes Blink,
            // while every check below needs an exact match.
            if ((control.LivenessAction & NLivenessAction.Blink) == NLivenessAction.Blink)
            {
                control.BlinkGuide.Visibility = Visibility.Visible;
                // The blink guide's offset comes from the yaw only at the moment the action
                // changes. YawAngleOptionChanged does not move it afterwards.
                control.BlinkTransform.X = control.YawAngle * 90 / yawPerPixel;
                control.GuideText.Text = Module.Utility.Resources.Resources.Blink;
            }
            else
            {
                control.BlinkGuide.Visibility = Visibility.Hidden;
            }

            // The yaw guide and pointer show only for exactly RotateYaw and are hidden for every
            // other action.
            if (control.LivenessAction == NLivenessAction.RotateYaw)
            {
                control.YawGuide.Visibility = Visibility.Visible;
                control.YawPointer.Visibility = Visibility.Visible;
                control.GuideText.Text = Module.Utility.Resources.Resources.TurnHere;
            }
            else
            {
                control.YawGuide.Visibility = Visibility.Hidden;
                control.YawPointer.Visibility = Visibility.Hidden;
            }

            if (control.LivenessAction == NLivenessAction.KeepStill)
            {
                control.GuideText.Text = Module.Utility.Resources.Resources.KeepStill;
            }

            if (control.LivenessAction == NLivenessAction.TurnDown)
            {
                control.GuideText.Text = Module.Utility.Resources.Resources.TurnDown;
            }

            if (control.LivenessAction == NLivenessAction.TurnLeft)
            {
                control.GuideText.Text = Module.Utility.Resources.Resources.TurnLeft;
            }

            if (control.LivenessAction == NLivenessAction.TurnRight)
            {
                control.GuideText.Text = Module.Utility.Resources.Resources.TurnRight;
            }

            if (control.LivenessAction == NLivenessAction.TurnToCenter)
            {
                control.GuideText.Text = Module.Utility.Resources.Resources.TurnToCenter;
            }

            if (control.LivenessAction == NLivenessAction.TurnUp)
            {
                control.GuideText.Text = Module.Utility.Resources.Resources.TurnUp;
            }

            if (control.LivenessAction == NLivenessAction.KeepRotatingYaw)
            {
                control.GuideText.Text = Module.Utility.Resources.Resources.KeepRotatingYaw;
            }
        }

        /// <summary>
        /// Gets or sets the yaw angle.
        /// </summary>
        public static readonly DependencyProperty YawAngleProperty = DependencyProperty.Register("YawAngle", typeof(double), typeof(LivenessControl), new FrameworkPropertyMetadata(0d, YawAngleOptionChanged));

        public double YawAngle
        {
            get { return (double)GetValue(YawAngleProperty); }
            set { SetValue(YawAngleProperty, value); }
        }
        /// <summary>
        /// Moves the yaw marker on every yaw change. The guide text follows the same offset, except
        /// during KeepStill, where it is pinned at 0.
        /// </summary>
        private static void YawAngleOptionChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var control = (LivenessControl)dependencyObject;

            control.YawTransform.X = control.YawAngle * 90 / yawPerPixel;
            if (control.LivenessAction == NLivenessAction.KeepStill)
            {
                control.GuideTextTransform.X = 0;
            }
            else
            {
                control.GuideTextTransform.X = control.YawAngle * 90 / yawPerPixel;
            }

            // The rotation is 180 when the target is greater than the current yaw (for example,
            // target 20 and current 5), and 0 when the target is equal or smaller.
            // TargetYawAngleOptionChanged runs the same test.
            if (control.TargetYawAngle > control.YawAngle)
            {
                control.curveRotate.Angle = 180;
            }
            else
            {
                control.curveRotate.Angle = 0;
            }
        }

        /// <summary>
        /// Gets or sets the target yaw angle.
        /// </summary>
        public static readonly DependencyProperty TargetYawAngleProperty = DependencyProperty.Register("TargetYawAngle", typeof(double), typeof(LivenessControl), new FrameworkPropertyMetadata(0d, TargetYawAngleOptionChanged));

        public double TargetYawAngle
        {
            get { return (double)GetValue(TargetYawAngleProperty); }
            set { SetValue(TargetYawAngleProperty, value); }
        }
        /// <summary>
        /// Positions the target marker with the same formula, so a target of 14 degrees gives 14 *
        /// 90 / 35 = 36.
        /// </summary>
        private static void TargetYawAngleOptionChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var control = (LivenessControl)dependencyObject;

            control.TargetYawTransform.X = control.TargetYawAngle * 90 / yawPerPixel;
            if (control.TargetYawAngle > control.YawAngle)
            {
                control.curveRotate.Angle = 180;
            }
            else
            {
                control.curveRotate.Angle = 0;
            }

        }
        #endregion
    }
}
