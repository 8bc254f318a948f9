using System;
using System.Windows;
using System.Windows.Media.Animation;
using A;


namespace Sympholight.Workflow.ZoomAndPan
{
	/// <summary>
	/// The class that handle animations of dependency properties.
	/// 	Ah, the details that are left out by the documentation team are incredible.
	/// 	Alas, the issue is that your explicit set of the dependency will set
	/// 	BaseValue instead of animating. The solution is to clear out the
	/// 	animation by calling ClearAnimation in
	/// 	Animatable, in a dependency property changed event.
	/// 	You'd only need to listen to changed events on those properties
	/// 	that you're animating.
	/// </summary>
	public static class AnimationHelper
	{
		#region Methods
		public static void StartAnimation(UIElement animatableElement, DependencyProperty dependencyProperty, double toValue, double animationDurationSeconds)
		{
			StartAnimation(animatableElement, dependencyProperty, toValue, animationDurationSeconds, null);
		}

		public static void StartAnimation(UIElement animatableElement, DependencyProperty dependencyProperty, double toValue, double animationDurationSeconds, EventHandler completedEvent)
		{
			// The property must hold a double, otherwise this cast throws.
			double currentValue = (double)animatableElement.GetValue(dependencyProperty);

			// An unset size such as NaN or an infinite value cannot be interpolated from, so no
			// animation starts.
			if (double.IsInfinity(currentValue) || double.IsNaN(currentValue))
			{
				animatableElement.SetValue(dependencyProperty, toValue);

				if (completedEvent != null)
				{
					completedEvent(animatableElement, EventArgs.Empty);
				}

				return;
			}

			var da = new DoubleAnimation()
			{
				From = currentValue,
				To = toValue,
				Duration = TimeSpan.FromSeconds(animationDurationSeconds)
			};

			da.Completed += delegate(object sender, EventArgs e)
			{
				// Ensure the animation value gets set properly
				animatableElement.SetValue(dependencyProperty, animatableElement.GetValue(dependencyProperty));

				// Remove the animation.
				AnimationHelper.CancelAnimation(animatableElement, dependencyProperty);

				// If requested - send an event about completion
				if (completedEvent != null)
				{
					completedEvent(sender, e);
				}
			};

			// Frozen so the animation can be shared and used without further changes; the
			// Completed handler is attached beforehand because a frozen timeline cannot be
			// changed.
			da.Freeze();

			animatableElement.BeginAnimation(dependencyProperty, da);
		}

		public static void CancelAnimation(UIElement animatableElement, DependencyProperty dependencyProperty)
		{
			// Passing null removes any animation on the property, and the property falls back to
			// its base value.
			animatableElement.BeginAnimation(dependencyProperty, null);
		}
		#endregion
	}
}
