using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Pack Wars: the battle screen, the battle-pack store, battles against the bot and another game, the leaderboard.</summary>
    public class PackWarsTests
    {
        const string View = "Canvas/mainCanvas/PackWarViewPanel(Clone)";

        /// <summary>A signed-in player on the Pack Wars screen (the side menu's row 7), its record loaded.</summary>
        static GameRun AtPackWars(string data = null)
        {
            var run = GameRun.SignedIn(data);
            run.FinishTransition("HomeScene");
            run.Phone.Execute("call TopPanel.LeftButtonAction");
            run.Phone.Execute("call SideMenuPanel.TapAction 7");
            run.FinishTransition("PackwarScene");
            Assert.True(run.Phone.WaitUntil(() => Battle != null && Battle.BattleStatus.text == "START PACK BATTLE", 10f));
            return run;
        }

        static T Cell<T>(System.Func<T, bool> which) where T : Object => Object.FindObjectsOfType<T>().First(which);

        static PackwarUserbattleView Battle => Object.FindObjectOfType<PackwarUserbattleView>();

        static AlertView Alert => UIManager.Instance.alertViewController.CurrentAlertView;

        [Fact]
        public void BotBattle()
        {
            using var run = AtPackWars();
            run.Phone.Execute("call PackwarUserbattleView.OnStartTapAction");
            run.Phone.Wait(3f);
            System.Console.WriteLine(string.Join("\n", run.Server.Requests)); System.Console.WriteLine(string.Join("\n", run.Phone.Exceptions));
            Cell<StorePackItemPW>(c => c.packName.text == "Free Battle Pack").BuyButtonAction();
            run.Phone.Frames(1);
            run.Phone.Execute("call AlertView.RightButtonAction");
            run.Phone.Wait(20f);
            run.Phone.Execute("click " + View + "/PlayersConent/bc_1104");
            run.Phone.Wait(1.5f);
            run.Phone.Execute("call CardsBattle.ParameterSelected " + View + "/Card/pow");
            run.Phone.Execute("call CardsBattle.ParameterSelected " + View + "/Card/strn");
            run.Phone.Execute("call CardsBattle.CardConfirmed");
            run.Phone.Wait(20f);
            foreach (var r in CardsBattle.instance.warDetails.rounds) System.Console.WriteLine("ROUND " + r.playerCard.c_id + " " + r.opponentCard.c_id + " " + r.parameter_1 + " " + r.parameter_2 + " " + r.player_value1 + "+" + r.player_value2 + " vs " + r.opponent_value1 + "+" + r.opponent_value2 + " " + r.gameStatus);
            foreach (var q in run.Server.Requests.Where(q => q.Path.Contains("packwars"))) System.Console.WriteLine("REQ " + q + " " + q.Body);
            Assert.Empty(run.Phone.Exceptions);
        }
    }
}
