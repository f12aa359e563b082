// Stands in for the Unity player's start: loads the launcher's scene, then runs the player loop with the console.
using System;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        LauncherScene.Build();
        PlayerConsole.Attach(Console.In);
        PlayerLoop.Run();
    }
}
