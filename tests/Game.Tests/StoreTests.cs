using System.Linq;
using Prime31;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The store and the inventory, driven from the start as a phone would.</summary>
    public class StoreTests
    {
        const string Store = "Canvas/mainCanvas/StorePanel(Clone)/";

        /// <summary>A signed-in player in the store (the top bar's right button on Home), on the given data.</summary>
        static GameRun AtStore(string data = null)
        {
            var run = GameRun.SignedIn(data);
            run.FinishTransition("HomeScene");
            run.Phone.Execute("call TopPanel.RightButtonAction");
            run.FinishTransition("StoreScene");
            run.Phone.Wait(1f);
            return run;
        }

        /// <summary>Taps a store tab: its toggle goes on (the first tab's goes off, as the tab group would) and the
        /// tab bar tells the store.</summary>
        static void OpenTab(GameRun run, int tab)
        {
            run.Phone.Execute("click " + Store + "allTabs0");
            run.Phone.Execute("click " + Store + "allTabs" + tab);
            run.Phone.Execute("call StoreView.SelectTab " + tab);
            run.Phone.Frames(2);
        }

        static T Cell<T>(System.Func<T, bool> which) where T : Object => Object.FindObjectsOfType<T>().First(which);

        static AlertView Alert => UIManager.Instance.alertViewController.CurrentAlertView;

        [Fact]
        public void CoinBundleBoughtWithMoneyIsUnpaidOnTheBillingStandInAndNothingIsCredited()
        {
            using var run = AtStore();
            OpenTab(run, 2);
            Assert.Contains(Store + "coinsTableView/Content/CellPrefab(Clone)/Views/packName \"BAG OF COINS\"", run.Phone.Dump());

            Cell<StoreCoinsItem>(c => c._coinData._id == "cb_2").BuyButtonAction();
            run.Phone.Frames(1);
            Assert.Equal("You are about to buy 6000 Coins for\n$ 4.99.", Alert.descriptionText.text);
            run.Phone.Execute("call AlertView.RightButtonAction");
            run.Phone.Wait(1f);

            Assert.Contains("purchaseProduct(com.example.cards.coins.medium)", GoogleIAB.Calls);
            Assert.Equal(LocalizationManager.Instance.GetText("PurchaseCancelled"), Alert.descriptionText.text);
            Assert.False(run.Requested("POST", "/iap/purchase"));
            Assert.Contains(Store + "totalCoinsText \"1550\"", run.Phone.Dump());
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void CoinBundlePaidByTheTestsOwnCallIsCheckedByTheServerAndCreditedWithItsVip()
        {
            using var run = AtStore();
            OpenTab(run, 2);
            Cell<StoreCoinsItem>(c => c._coinData._id == "cb_2").BuyButtonAction();
            run.Phone.Frames(1);
            GoogleIAB.PayNextPurchase();
            run.Phone.Execute("call AlertView.RightButtonAction");

            Assert.True(run.Phone.WaitUntil(() => run.Requested("POST", "/iap/purchase"), 5f));
            run.Phone.Wait(1f);

            var receipt = run.Server.Requests.First(r => r.Path == "/iap/purchase").Body;
            Assert.Contains("\"productId\":\"com.example.cards.coins.medium\"", receipt);
            Assert.Contains("\"item_id\":\"cb_2\"", receipt);
            // 6000 coins and their 10% bonus, with a day of VIP from the server's reply.
            Assert.Contains(Store + "totalCoinsText \"8150\"", run.Phone.Dump());
            Assert.True(GameManager.getInstance().vipManager.isUserVIPEnabled);
            Assert.Equal(23, GameManager.getInstance().vipManager.hours);
            Assert.Empty(run.Phone.Exceptions);
        }
    }
}
