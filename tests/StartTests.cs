/*
 * Runs one solo quick match from start to finish: the menu connects and creates a myRoom room, a
 * countdown shows, and then the player is in the plane without errors.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void SoloQuickMatchFromTheMenuToThePlane()
	{
		WorkerMenu menu = Play.Menu();
		Scenes.Run(.5f);
		Assert.Equal("Ready", menu.PlayText.text);
		menu.RandomTry();
		Scenes.Run(5);
		ControlObject game = GameObject.Find("MyGameCanvas").GetComponent<ControlObject>();
		Assert.StartsWith("myRoom", PhotonNetwork.room.name);
		Scenes.Run(30);
		Assert.StartsWith("Game Starts in ", game.InfoText.text);
		Scenes.Run(31);
		Assert.True(game.myManController.InPlane);
		Assert.Empty(Application.Errors);
	}
}
