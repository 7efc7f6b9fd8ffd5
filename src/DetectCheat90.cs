/*
 * Watches in-game players for signs of cheating and reports them to admins in chat. A background
 * loop runs PlayerAnalyse on every in-game player, and each condition that matches sends its own
 * admin message, so a player who keeps matching is reported again on every pass. Each key press
 * also runs a scale check on that player, which saves the player and writes a console line. Money
 * events above 5,000,000 are reported separately through MoneyCash.
 */
using System;
using System.Threading.Tasks;
using Life;
using Life.DB;
using Life.Network;
using Life.UI;
using Mirror;
using Mirror.RemoteCalls;
using UnityEngine;

using Debug = UnityEngine.Debug;

namespace DetectCheat90
{
    
    public class DetectCheat90 : Plugin
    {
        public DetectCheat90(IGameAPI api) : base(api)
        {
        }
        
        public override void OnPluginInit()
        {
            base.OnPluginInit();
            
            Debug.Log("90DetectCheat Made In lorveria");

            // The loop never ends and any exception is swallowed, so one failing player check
            // stops neither the rest of its pass nor later passes; about five passes run each
            // second, on the caller's (main) thread, where engine objects may be read.
            _ = new Func<Task>(async () =>
            {
                while (true)
                {
                    try
                    {
                        VerifPlayer();
                    }
                    catch (Exception)
                    {

                    }

                    await Task.Delay(200);
                }
            })();
            // Subscribed after the loop has started, so money events are reported alongside the
            // periodic checks.
            Nova.server.OnPlayerMoneyEvent += MoneyCash;
        }

        private void VerifPlayer()
        {
            foreach (var player in Nova.server.GetAllInGamePlayers())
            {
                // An exception from one player's analysis is discarded, so the remaining players
                // are still checked in the same pass.
                try { PlayerAnalyse(player); }
                catch (Exception) { }
            }
            
        }

        public override void OnPlayerInput(Player player, KeyCode keyCode, bool onUI)
        {
            base.OnPlayerInput(player, keyCode, onUI);
            
            // Calls the one-argument overload, not the full pass. That overload is async void, so
            // it runs without being awaited.
            VerifPlayer(player);
        }

        void MoneyCash(Player player, double prix, string reason)
        {
            // The threshold is inclusive. A transfer of exactly 5,000,000 is ignored, while
            // 5,000,001 is reported. Zero and negative amounts are also ignored.
            if (prix <= 5000000)
            {
                return;
            }
            
            Nova.server.SendMessageToAdmins($"Le joueur " + player.GetFullName() + $" à transférer + de 5M");
        }

        void PlayerAnalyse(Player player)
        {
            string IpPlayer = player.conn.identity.connectionToClient.address;
            
            // This check ignores admin level, so even admins scaled to zero are reported.
            if (player.setup.transform.localScale == Vector3.zero)
            {
                    string Raison = $"<#e72e2e> Vanish";
                    MessageAdmin(player, Raison);
            }
			
            // The conditions are independent. A non-admin who is both vanished and in editor mode
            // gets several messages in one pass, one for each of the Network-prefixed and plain
            // flags.
            if(player.account.adminLevel <= 0 && player.setup.NetworkisVanished)
            {
                string Raison = $"<#e72e2e>Vanish";
                MessageAdmin(player, Raison);
            }
			
            if(player.account.adminLevel <= 0 && player.setup.isEditorMode)
            {
                string Raison = $"<#e72e2e>EditorMode";
                MessageAdmin(player, Raison);
            }
			
            if(player.account.adminLevel <= 0 && player.setup.NetworkisEditorMode)
            {
                string Raison = $"<#e72e2e>EditorMode";
                MessageAdmin(player, Raison);
            }
			
            if(player.account.adminLevel <= 0 && player.setup.isVanished)
            {
                string Raison = $"<#e72e2e>Vanish";
                MessageAdmin(player, Raison);
            }

			// The comparison is strict, so a balance of exactly 50,000,000 passes. 50,000,001 is
			// flagged.
			if(player.account.adminLevel <= 0 && player.character.Money > 50000000)
            {
                string Raison = $"<#e72e2e>Abus d'argent !!!!";
                MessageAdmin(player, Raison);
            }
			
			if(player.account.adminLevel <= 0 && player.character.Bank > 50000000)
            {
                string Raison = $"<#e72e2e>Abus d'argent !!!!";
                MessageAdmin(player, Raison);
            }
			
			// Only an empty string matches. A null name does not equal "" and is not flagged.
			if(player.account.adminLevel <= 0 && player.character.Lastname == "")
			{
				string Raison = $"<#e72e2e>Nom Mod";
				MessageAdmin(player, Raison);
			}
			
			if(player.account.adminLevel <= 0 && player.character.Firstname == "")
			{
				string Raison = $"<#e72e2e>Prénom Mod";
				MessageAdmin(player, Raison);
			}
			
			if(player.account.adminLevel <= 0 && player.setup.isAdminService)
			{
				string Raison = $"AdminService";
				MessageAdmin(player, Raison);
			}
        }
        
        private async void VerifPlayer(Player player)
        {
            string IpPlayer = player.conn.identity.connectionToClient.address;
            
            // Looser than the check in PlayerAnalyse: any scale other than one matches, and admin
            // status comes from IsAdmin rather than adminLevel.
            if (player.setup.transform.localScale != Vector3.one && !player.IsAdmin)
            {
                string Raison = $"<#e72e2e>Joueur en Vanish";
                MessageAdmin(player, Raison);
                // The save is awaited first, so the console line is only written once saving has
                // completed.
                await player.Save();
                Console.WriteLine($"<#e72e2e>Le joueur " + player.GetFullName() + $"<#e72e2e>(" + IpPlayer + $"<#e72e2e>) a été détecté comme potentielle cheater");
            }
        }

        private void MessageAdmin(Player player, string reason)
        {
            // With reason "Vanish", admins see "Le joueur <full name> !! Cheat !! : " followed by
            // the reason text.
            Nova.server.SendMessageToAdmins($"Le joueur " + player.GetFullName() + $" !! Cheat !! : " + reason);
        }
    }

    
}
