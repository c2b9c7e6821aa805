using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Animation;

namespace MelmeRix.Windows.Media.Animation
{
	// MEF catalogues (DesignTimeEx, CommandManagerEx) look at every type of this assembly; this one is
	// no part, and reading its signatures needs WPF, which is absent where the assembly runs under Mono.
	[PartNotDiscoverable]
	public static class AnimatableExtensions
	{
		/// <summary>Starts the animation on the property; the task completes when the animation ends.</summary>
		public static Task AnimateAsync(this IAnimatable target, DependencyProperty property, AnimationTimeline animation)
		{
			var tcs = new TaskCompletionSource<bool>();
			var clock = animation.CreateClock();
			clock.Completed += (s, e) => tcs.TrySetResult(true);
			target.ApplyAnimationClock(property, clock);
			return tcs.Task;
		}
	}
}
