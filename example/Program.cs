// The start of VR-Experiment: builds the scene, then runs the player on the commands read from standard input.
using System;
using UnityEngine;

Scene.Build();
Player.Run(Console.In, Console.Out);
