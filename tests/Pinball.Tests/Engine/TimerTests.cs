using XNAGameEngine;
using Xunit;

namespace Pinball.Tests
{
	public class TimerTests
	{
		int fired;

		void Fire()
		{
			fired++;
		}

		[Fact]
		public void ATriggerFiresOnceAfterItsDelayUnlessCancelledByItsActionOrCleared()
		{
			EventTriggerManager triggers = new EventTriggerManager();
			triggers.AddEventTrigger(new EventTrigger(100, Fire));
			triggers.Update(0);
			triggers.Update(100);
			Assert.Equal(0, fired);
			triggers.Update(1);
			triggers.Update(1000);
			Assert.Equal(1, fired);

			// Cancelled with a new delegate for the same method, as HiScoreDisplay does; like a
			// clear, it is applied at the end of the next update pass.
			triggers.AddEventTrigger(new EventTrigger(100, Fire));
			triggers.Update(0);
			triggers.RemoveEventTriggersByAction(Fire);
			triggers.Update(0);
			triggers.Update(1000);
			Assert.Equal(1, fired);

			// A clear drops what is pending; triggers added after it run again.
			triggers.AddEventTrigger(new EventTrigger(100, Fire));
			triggers.Update(0);
			triggers.ClearAll();
			triggers.Update(0);
			triggers.AddEventTrigger(new EventTrigger(100, Fire));
			triggers.Update(0);
			triggers.Update(1000);
			Assert.Equal(2, fired);
		}

		[Fact]
		public void AFadeEndsOnItsEndValueAndANewFadeOfTheSamePropertyReplacesTheOldOne()
		{
			ValueInterpolationManager fades = new ValueInterpolationManager();
			UIElement title = new UIElement();
			// The title's slow fade-in, then Start pressed part way through it.
			fades.AddInterpolator(new FloatValueInterpolator(title, "Alpha", 0, 1, 3000));
			fades.Update(300);
			Assert.Equal(0.1f, title.Alpha, 3);
			fades.AddInterpolator(new FloatValueInterpolator(title, "Alpha", title.Alpha, 0, 150));
			fades.Update(100);
			fades.Update(100);
			Assert.Equal(0f, title.Alpha);
			fades.Update(1000);
			Assert.Equal(0f, title.Alpha);
		}
	}
}
