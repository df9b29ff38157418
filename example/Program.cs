// The start: one short solo quick match, from the menu to the end of the game scene's countdown,
// printing what the UI shows along the way.
using System;
using UnityEngine;

Scenes.Open(WorkerMenu.SceneNameMenu);
WorkerMenu menu = GameObject.Find("Menu").GetComponent<WorkerMenu>();
Console.WriteLine("PlayText: " + menu.PlayText.text);
for (int i = 0; i < 100 && menu.PlayText.text != "Ready"; i++) Application.Step(.1f);
Console.WriteLine("PlayText: " + menu.PlayText.text);

Console.WriteLine("Play pressed");
menu.RandomTry();
for (int i = 0; i < 200 && !GameObject.Find("MyGameCanvas"); i++) Application.Step(.1f);
Console.WriteLine("Room made: " + PhotonNetwork.room.name);

ControlObject game = GameObject.Find("MyGameCanvas").GetComponent<ControlObject>();
string shown = "";
for (int i = 0; i < 1000 && !game.myManController.InPlane; i++)
{
	Application.Step(.1f);
	if (game.InfoText.text != shown && game.InfoText.text != "") Console.WriteLine("InfoText: " + game.InfoText.text);
	shown = game.InfoText.text;
}
Console.WriteLine("In the plane: " + game.myManController.InPlane + ", alive: " + game.Alives.text);
Console.WriteLine("Exceptions logged: " + Application.Errors.Count);
