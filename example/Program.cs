using System;
using UnityEngine;

// Starts the game at its title scene and reads typed commands until the input ends or the game quits.
Player.Start();
Console.WriteLine(Player.Usage);
string line;
while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
{
    Player.Execute(line, Console.Out);
}
