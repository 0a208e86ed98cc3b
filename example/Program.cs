// The example: it does the engine's part (Unity's host), with the stand-in in stubs/UnityEngine.
// `dotnet run --project example [scene]` builds the scene "intro" (or the one named) and takes
// commands, one a line, from standard input; PlayerPrefs are kept in playerprefs.txt.
using System;
using UnityEngine;

Scenes.Register();
PlayerPrefs.Open("playerprefs.txt");
Host.Run(args.Length > 0 ? args[0] : "intro", Console.In, Console.Out);
