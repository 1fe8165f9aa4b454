using MadLevelManager;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SetUpTests
{
	static gameplay game;

	static void Build(string sceneName)
	{
		var controller = new GameObject("Controller");
		controller.AddComponent<AudioSource>();
		game = controller.AddComponent<gameplay>();
		game.RateWind = new GameObject("RateWind").AddComponent<Canvas>();
		game.Startcanvas = new GameObject("Startcanvas").AddComponent<Canvas>();
		game.successwind = new GameObject("successwind").AddComponent<Canvas>();
		game.failwind = new GameObject("failwind").AddComponent<Canvas>();
		game.pausewind = new GameObject("pausewind").AddComponent<Canvas>();
		game.lvl = new GameObject("lvl").AddComponent<Text>();
		game.joystick = new GameObject("Joystick");
		game.cam1 = new GameObject("cam1");
		game.cam2 = new GameObject("cam2");
		game.Current_player = new[] { new GameObject("Model 0"), new GameObject("Model 1"), new GameObject("Model 2") };
		game.Player_1 = new[] { game.Current_player[0].transform };
		game.Player_pos = new GameObject[20];
		for (int i = 0; i < 20; i++)
		{
			game.Player_pos[i] = new GameObject("Spawn " + i);
			game.Player_pos[i].transform.position = new Vector3(-10 * i, 0, 0);
		}
	}

	[Fact]
	public void Level1StartsWithTheStartWindow()
	{
		inappurchase.count = 0;
		SceneManager.sceneLoaded += Build;
		MadLevel.LoadLevelByName("Level 1");
		SceneManager.sceneLoaded -= Build;

		Assert.Equal(150, game.MyTimer);
		Assert.True(game.Startcanvas.enabled);
		Assert.False(game.RateWind.enabled);
		Assert.Equal("Score 150 points by destroying every thing in your way to complete level", game.lvl.text);
		Assert.True(game.cam1.activeSelf);
		Assert.False(game.cam2.activeSelf);
		Assert.False(game.joystick.activeSelf);
		Assert.True(game.Current_player[0].activeSelf);
		Assert.False(game.Current_player[1].activeSelf);
	}
}
