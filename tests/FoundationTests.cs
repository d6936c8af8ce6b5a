// Issue 2: the framework's first-commit classes run on the engine and Steam stand-ins.
using System.Collections;
using RalteNex;
using UnityEngine;
using Xunit;

/// <summary>
/// Runs the framework's time controllers, singleton behaviours and pooled objects by stepping
/// frames through EngineHost. Counter records the frame on which a wait on a given TimeController
/// ends, so a test can tell whether scaled, paused time has passed. Singletons are checked across
/// their creation and destruction, and pooled objects across their release at the end of the frame.
/// </summary>
public class FoundationTests : GameTest
{
	class Counter : MonoBehaviour
	{
		public int frames;
		public IEnumerator Wait(TimeController time)
		{
			// WaitFor counts the controller's scaled, pause-aware time, not real time.
			yield return time.WaitFor(1f);
			frames = Time.frameCount;
		}
	}

	[Fact]
	public void TimeControllerWaitsByItsScaledTimeAndHoldsWhilePaused()
	{
		var parent = TimeManager.current.GetController((int)TimeGroupEnum.Master);
		var child = TimeManager.current.GetController((int)TimeGroupEnum.Game);
		child.parent = parent;
		// With a scale of 2, 0.4 s of real time gives 0.8 s of scaled time. The paused second adds
		// nothing, and 0.2 s more reaches 1.2, which passes the 1 s wait only after the resume.
		child.localTimeScale = 2f;
		var counter = new GameObject("counter").AddComponent<Counter>();
		counter.StartCoroutine(counter.Wait(child));
		EngineHost.RunSeconds(0.4f);
		parent.localIsPaused = true;
		EngineHost.RunSeconds(1f);
		// Zero frames means the wait has not ended during the pause.
		Assert.Equal(0, counter.frames);
		Assert.Equal(0f, child.dt);
		parent.localIsPaused = false;
		EngineHost.RunSeconds(0.2f);
		Assert.NotEqual(0, counter.frames);
		// (0.4 + 0.2) real seconds × 2 = 1.2 scaled seconds.
		Assert.Equal(1.2f, child.total, 2);

		// an animation's last value may start the next one, which reuses the finished one's enumerator
		var values = new System.Collections.Generic.List<float>();
		counter.StartCoroutine(child.Animate(0f, 1f, 0.2f, v =>
		{
			// Only the exact final value 1 starts the second animation.
			if (v == 1f)
			{
				counter.StartCoroutine(child.Animate(10f, 20f, 0.2f, values.Add));
			}
		}));
		EngineHost.RunSeconds(0.5f);
		Assert.True(values.Count > 2);
		Assert.Equal(20f, values[values.Count - 1]);
	}

	class Single : SingletonBehaviour<Single> { }
	class AutoSingle : AutoSingletonBehaviour<AutoSingle> { }

	[Fact]
	public void SingletonsFindCreateAndKeepOneInstance()
	{
		// Single does not create itself, so it stays null until a component is added.
		Assert.Null(Single.current);
		var single = new GameObject("single").AddComponent<Single>();
		Assert.Same(single, Single.current);
		var auto = AutoSingle.current;
		Assert.NotNull(auto);
		var second = new GameObject("second").AddComponent<AutoSingle>();
		EngineHost.Step();
		// The extra AutoSingle is destroyed within a frame, and Unity's == then reports it as
		// null.
		Assert.True(second == null);
		Assert.Same(auto, AutoSingle.current);
		Object.Destroy(single.gameObject);
		EngineHost.Step();
		Assert.Null(Single.current);
	}

	class Pooled : PooledObject<Pooled, int>
	{
		/// <summary>
		/// -1 marks an object that has been cleaned up.
		/// </summary>
		public int data = -1;
		public static Pooled Acquire(int data) { return AcquireInternal(data); }
		protected override void Initialize(int data) { this.data = data; }
		protected override void Cleanup() { data = -1; }
	}

	[Fact]
	public void AutoReleaseManagerReleasesPooledObjectsAtTheNextFrame()
	{
		// the manager may run frames before anything is handed to it
		Assert.NotNull(AutoReleaseManager.current);
		EngineHost.Step();
		var pooled = Pooled.Acquire(5).AutoRelease();
		Assert.Equal(5, pooled.data);
		EngineHost.Step();
		Assert.Equal(-1, pooled.data);
		// The released object goes back to the pool and is handed out again.
		Assert.Same(pooled, Pooled.Acquire(6));
		NoErrors();
	}
}
