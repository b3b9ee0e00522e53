// The start: boots the game and reads typed commands, one a line, until `quit`, end of input or Application.Quit.
using System;
using UnityEngine;

Player.Boot();
Console.WriteLine(Player.Status());
string line;
while (!UnityHost.QuitCalled && (line = Console.ReadLine()) != null)
{
    string status = Player.Run(line);
    if (status == null) break;
    Console.WriteLine(status);
}
if (UnityHost.QuitCalled) Console.WriteLine("Application.Quit");
