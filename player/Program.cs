using System;
using UnityEngine;

// The start: builds the scene and runs the host on the commands typed on standard input.
new Host(Scene.Build, Console.Out, Console.Error).Run(Console.In);
