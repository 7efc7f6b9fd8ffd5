// Plays the game server's part: puts players in game, loads the plugin, lets it scan, then raises its events.
using System.Threading.Tasks;
using Life;
using Life.Network;
using UnityEngine;

var cheater = new Player { character = { Firstname = "Jean", Lastname = "Triche", Money = 60000000 }, setup = { transform = { localScale = new Vector3(2, 2, 2) } } };
var admin = new Player { account = { adminLevel = 1 }, character = { Firstname = "Marie", Lastname = "Garde" } };
Nova.server.Players.AddRange(new[] { cheater, admin });

var plugin = new DetectCheat90.DetectCheat90(null);
plugin.OnPluginInit();
await Task.Delay(300);
Nova.server.OnPlayerMoneyEvent(cheater, 6000000, "virement");
Nova.server.OnPlayerMoneyEvent(cheater, 5000000, "virement");
foreach (var player in Nova.server.Players) plugin.OnPlayerInput(player, KeyCode.E, false);
