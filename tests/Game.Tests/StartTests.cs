/*
 * Checks that the first title effect is idle at launch, that every particle system under both
 * effects plays after three seconds, and that Start opens the level screen without errors.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class StartTests : GameTest
	{
		[Fact]
		public void TitlePlaysBothParticleEffectsThenStartLoadsLevels()
		{
			Assert.Contains("== Title ==", Start());
			Intro intro = Find<Intro>();
			Assert.False(intro.particlesFx1.GetComponent<ParticleSystem>().isPlaying);
			Do("wait 3");
			foreach (ParticleSystem p in intro.particlesFx1.GetComponentsInChildren<ParticleSystem>()) Assert.True(p.isPlaying);
			foreach (ParticleSystem p in intro.particlesFx2.GetComponentsInChildren<ParticleSystem>()) Assert.True(p.isPlaying);
			Assert.Contains("== Levels ==", Do("tap Start"));
			Assert.Empty(Engine.Errors);
		}
	}
}
