/*
 * Rotates the camera of a 3D scene in response to ToolAnimationMessage broadcasts from the MVVM
 * Light messenger. The constructor attaches one AxisAngleRotation3D to the camera, and every
 * animation runs on that object's Angle, turning about the axis taken from the last message's
 * vector. CurrentPosition holds the angle last targeted, and LastAnimationSender holds the sender
 * of the last outbound rotation. A second message from that same sender turns the tool back to
 * angle 0.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using Branelia.DiagnosticTool.Desktop.Messages;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Media.Animation;

namespace Branelia.DiagnosticTool.Desktop.Resources.UserControls
{
    /// <summary>
    /// Interaction logic for BraneliaTool.xaml
    /// </summary>
    public partial class BraneliaTool : UserControl
    {
        #region Private Variables

        /// <summary>
        /// Axis for the next animation; it keeps the last message's vector, so a later Loaded
        /// reuses it.
        /// </summary>
        Vector3D currentVector = new Vector3D();
        private readonly AxisAngleRotation3D angleRotation;

        #endregion

        #region Constructor

        public BraneliaTool()
        {
            InitializeComponent();

            // Created once and kept, so every later animation drives this same rotation instead of
            // replacing the camera transform.
            angleRotation = new AxisAngleRotation3D();
            RotateTransform3D rotation = new RotateTransform3D(angleRotation);
            SmgCamera.Transform = rotation;

            this.Unloaded += BraneliaTool_Unloaded;
            this.Loaded += BraneliaTool_Loaded;
        }
        #endregion

        #region Animation

        /// <summary>
        /// Two-way by default, so the toggle state that AnimateTool writes flows back to any bound
        /// source.
        /// </summary>
        public static readonly DependencyProperty LastAnimationSenderValueProperty =
            DependencyProperty.Register("LastAnimationSender", typeof(string), typeof(BraneliaTool),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty CurrentPositionValueProperty =
            DependencyProperty.Register("CurrentPosition", typeof(double), typeof(BraneliaTool),
        new FrameworkPropertyMetadata(default(double), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public string LastAnimationSender
        {
            get { return (string)GetValue(LastAnimationSenderValueProperty); }
            set { SetValue(LastAnimationSenderValueProperty, value); }
        }

        public double CurrentPosition
        {
            get { return (double)GetValue(CurrentPositionValueProperty); }
            set { SetValue(CurrentPositionValueProperty, value); }
        }

        /// <summary>
        /// Registers for animation messages on every load, as Unloaded unregisters. On reload, a
        /// nonzero CurrentPosition is animated back into view over 0.5 s. A zero axis cannot define
        /// a rotation, so it falls back to the Z axis.
        /// </summary>
        private void BraneliaTool_Loaded(object sender, RoutedEventArgs e)
        {
            if (Messenger.Default != null)
                Messenger.Default.Register<ToolAnimationMessage>(this, AnimateTool);
            if (CurrentPosition != 0)
            {
                if (currentVector.X == 0)
                {
                    if (currentVector.Y == 0)
                    {
                        if (currentVector.Z == 0)
                        {
                            currentVector = new Vector3D(0, 0, 1);
                        }
                    }
                }
                DoAnimation(CurrentPosition, 0.5);
            }

        }
        private void BraneliaTool_Unloaded(object sender, RoutedEventArgs e)
        {
            if (Messenger.Default != null)
                Messenger.Default.Unregister<ToolAnimationMessage>(this, AnimateTool);
        }

        public void AnimateTool(ToolAnimationMessage animationMessage)
        {
            double rotateSeconds;

            // Returning to 0 takes a duration based on the message's own angle, at 1.5 s per full
            // turn, so 180 gives 0.75 s; the incoming message object itself is changed to angle 0.
            if (LastAnimationSender == animationMessage.Sender)
            {
                rotateSeconds = Math.Abs((1.5 * animationMessage.Angle) / 360);
                animationMessage.Angle = 0;
                LastAnimationSender = string.Empty;
            }
            else
            {
                // Duration scales with the distance from the current target at the same rate:
                // moving from 90 to 180 gives a delta of 90 and 0.375 s.
                double delta = Math.Abs(animationMessage.Angle - CurrentPosition);
                rotateSeconds = (1.5 * delta) / 360;
                LastAnimationSender = animationMessage.Sender;
            }

            currentVector = animationMessage.Vector;

            DoAnimation(animationMessage.Angle, rotateSeconds);
        }

        private void DoAnimation(double angle, double rotateSeconds)
        {
            DoubleAnimation animation = new DoubleAnimation();

            animation.From = CurrentPosition;
            // This also writes the new angle into CurrentPosition at once, so the property records
            // the target before the animation ends, and the next call starts From that target.
            animation.To = CurrentPosition = angle;
            animation.Duration = TimeSpan.FromSeconds((rotateSeconds));

            // The axis is set before BeginAnimation, which replaces any animation already running
            // on Angle.
            angleRotation.Axis = currentVector;

            angleRotation.BeginAnimation(AxisAngleRotation3D.AngleProperty, animation);
        }

        #endregion
    }
}
