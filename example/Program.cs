using System;
using UnityEngine;

// Starts the game at its title scene, or at the scene named on the command line, and reads typed commands until the input ends or the game quits.
Player.Start(args.Length > 0 ? args[0] : TitleScene.Name);
Console.WriteLine(Player.Usage);
string line;
while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
{
    Player.Execute(line, Console.Out);
}
