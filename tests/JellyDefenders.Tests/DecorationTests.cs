// Stage decorations that run by themselves: death splashes spawned after a delay, objects with a life time.
using UnityEngine;
using Xunit;

public class DecorationTests : Game
{
	[Fact]
	public void DeathSplashesAppearAfterTheirDelay()
	{
		GameObject splash;
		// Made inside StandInDriver.Prefabs(), the splash serves as a prefab, and each spawned
		// copy gets Unity's name Splash(Clone).
		using (StandInDriver.Prefabs()) splash = new GameObject("Splash");
		GameObject go = new GameObject("DeathSplash");
		DeathSplashManager manager = go.AddComponent<DeathSplashManager>();
		manager._Splashes = new[] { splash, splash };
		manager._SpawnSize = new Vector3(2, 0, 2);
		manager._Delay = 0.5f;

		// 0.3 s is short of the 0.5 s delay, so nothing spawns yet. 0.4 s more brings the total to
		// 0.7 s, and one clone appears per _Splashes entry, here 2.
		StandInDriver.Run(0.3f);
		Assert.Null(GameObject.Find("Splash(Clone)"));
		StandInDriver.Run(0.4f);
		Assert.Equal(2, System.Array.FindAll(Object.FindObjectsOfType(typeof(GameObject)), o => o.name == "Splash(Clone)").Length);
		Vector3 p = GameObject.Find("Splash(Clone)").transform.position;
		Assert.InRange(p.x, -1, 1);
		Assert.InRange(p.z, 0.1f, 2.1f);
	}

	[Fact]
	public void ObjectWithALifeTimeIsDestroyedWhenItRunsOut()
	{
		GameObject go = new GameObject("Fx");
		go.AddComponent<LifeTime>().SetLifeTime(1);
		// 0.9 s leaves the one-second life unspent. 0.2 s more passes 1.0 s, and Unity's bool test
		// on the destroyed object turns false.
		StandInDriver.Run(0.9f);
		Assert.True(go);
		StandInDriver.Run(0.2f);
		Assert.False(go);
	}
}
