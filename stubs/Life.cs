// Stand-in for the game server's API (Life, Life.DB, Life.Network, Life.UI): only what the plugin calls.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Life.DB;
using Life.Network;
using Mirror;
using UnityEngine;

namespace Life
{
    public interface IGameAPI { }

    public class Plugin
    {
        public Plugin(IGameAPI api) { }

        public virtual void OnPluginInit() { }

        public virtual void OnPlayerInput(Player player, KeyCode keyCode, bool onUI) { }
    }

    public static class Nova
    {
        public static readonly Server server = new Server();
    }

    public class Server
    {
        public readonly List<Player> Players = new List<Player>();

        public Action<Player, double, string> OnPlayerMoneyEvent;

        public List<Player> GetAllInGamePlayers() => new List<Player>(Players);

        public void SendMessageToAdmins(string message) => Console.WriteLine(message);
    }
}

namespace Life.DB
{
    public class Account
    {
        public int adminLevel;
    }

    public class Character
    {
        public string Firstname, Lastname;
        public double Money, Bank;
    }
}

namespace Life.Network
{
    public class Player
    {
        public NetworkConnection conn = new NetworkConnectionToClient("localhost");
        public PlayerSetup setup = new PlayerSetup();
        public Account account = new Account();
        public Character character = new Character();

        public bool IsAdmin => account.adminLevel > 0;

        public string GetFullName() => character.Firstname + " " + character.Lastname;

        public Task Save()
        {
            Console.WriteLine("Joueur " + GetFullName() + " sauvegardé");
            return Task.CompletedTask;
        }
    }

    public class PlayerSetup
    {
        public Transform transform = new Transform();
        public bool isVanished, NetworkisVanished, isEditorMode, NetworkisEditorMode, isAdminService;
    }
}

namespace Life.UI
{
    internal class Empty { }
}
