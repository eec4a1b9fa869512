/*
 * Exercises the screen framework from Home: scene changes from the side menu and the top bar,
 * sub-screens laid over the current view, the queue of alerts, and the order in which Back closes
 * things. Each test starts from AtHome, which hides the side menu and checks it is hidden. Checks
 * read UIManager's sub-view count, the dumped hierarchy and the alert controller's current alert.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The screen framework and navigation, driven from the start as a phone would.</summary>
    public class ScreenTests
    {
        /// <summary>A signed-in player on the home screen, the side menu hidden.</summary>
        static GameRun AtHome()
        {
            // The side menu is hidden and checked through the top panel, so no test starts with
            // the menu open.
            var run = GameRun.AtHome().HideSideMenu();
            Assert.False(Object.FindObjectOfType<TopPanel>().IsSideMenuShowing());
            return run;
        }

        [Fact]
        public void SideMenuOpensEachDestinationsSceneWithItsMainView()
        {
            using var run = AtHome();
            var destinations = new (int row, string scene, string view)[]
            {
                (1, "ProfileScene", "ProfilePanel"), (2, "AlbumScene", "AlbumPanel"), (3, "SocialScene", "SocialPanel"),
                (4, "StoreScene", "StorePanel"), (5, "TradeScene", "TradeViewPanel"), (6, "CaseBreakerScene", "CaseBreakerPanel"),
                (7, "PackwarScene", "PackWarViewPanel"), (8, "ArenaScene", "ArenaPanelView"), (9, "InventoryScene", "InventoryPanel"),
                (11, "InboxScene", "InboxPanel"), (12, "CardHunterUnity", "cardHunterView"), (13, "SettingsScene", "SettingsPanel"),
                (0, "HomeScene", "HomePanel"),
            };
            // Rows are visited in turn, each from the scene the previous row opened, ending back
            // on Home.
            foreach (var (row, scene, view) in destinations)
            {
                run.OpenFromSideMenu(row, scene);
                // The trailing newline matches the view's own line in the dump, not a deeper path
                // that merely begins with it.
                Assert.Contains("Canvas/mainCanvas/" + view + "(Clone)\n", run.Phone.Dump("Canvas/mainCanvas"));
            }
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void TopBarRightButtonOpensTheStoreThenTheInventory()
        {
            using var run = AtHome();
            // From Home the right button leads to the store; from the store the same button leads
            // to the inventory.
            run.Phone.Execute("call TopPanel.RightButtonAction");
            run.FinishTransition("StoreScene");
            // A second's wait lets the store finish loading before the button is tapped again.
            run.Phone.Wait(1f);
            run.Phone.Execute("call TopPanel.RightButtonAction");
            run.FinishTransition("InventoryScene");
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void SubScreenOpensOverTheViewAndTheTopBarsLeftButtonClosesIt()
        {
            using var run = AtHome();
            run.Phone.Execute("call TopPanel.RightButtonAction");
            run.FinishTransition("StoreScene");

            // The sub-screen is parented to the current view and counts as one sub-view; two
            // frames let it set itself up.
            GameObject packs = UIManager.Instance.CreateSubScreen("Prefabs/Store/PacksScrollPanel", 2);
            run.Phone.Frames(2);
            Assert.Equal(1, UIManager.Instance.GetSubViewCount());
            Assert.Same(UIManager.Instance.CurrentView.transform, packs.transform.parent);

            // The left button closes the sub-screen rather than leaving the scene, so the store
            // stays active.
            run.Phone.Execute("call TopPanel.LeftButtonAction");
            Assert.Equal(0, UIManager.Instance.GetSubViewCount());
            // Unity's == reports a destroyed object as null; Assert.Null would check the reference
            // itself and fail.
            Assert.True(packs == null);
            Assert.Equal("StoreScene", run.ActiveScene);
        }

        [Fact]
        public void AlertAnswersItsCallerAndTheNextQueuedAlertShowsAfterIt()
        {
            using var run = AtHome();
            var answers = new List<string>();
            var controller = UIManager.Instance.alertViewController;
            // Both alerts are created at once; only the first shows and the second waits. Button
            // labels are given left then right.
            controller.CreateAlert("First", "one", AlertType.OkCancel, new List<string> { "NO", "YES" }, yes => answers.Add("first " + yes));
            controller.CreateAlert("Second", "two", AlertType.OkCancel, new List<string> { "NO", "YES" }, yes => answers.Add("second " + yes));
            run.Phone.Frames(1);
            Assert.Equal("First", controller.CurrentAlertView.titleText.text);
            Assert.Equal("NO", controller.CurrentAlertView.leftButtonText.text);

            // The right button answers true and the left false; each answer reaches its own
            // callback and brings up the next queued alert.
            run.Phone.Execute("call AlertView.RightButtonAction");
            Assert.Equal(new[] { "first True" }, answers);
            Assert.Equal("Second", controller.CurrentAlertView.titleText.text);

            run.Phone.Execute("call AlertView.LeftButtonAction");
            Assert.Equal(new[] { "first True", "second False" }, answers);
            // With the queue empty, no alert is current.
            Assert.Null(controller.CurrentAlertView);
        }

        [Fact]
        public void BackClosesTheAlertThenTheSubScreenAndOnHomeAsksToQuit()
        {
            using var run = AtHome();
            UIManager.Instance.CreateSubScreen("Prefabs/Views/AchievementsPanel");
            UIManager.Instance.alertViewController.CreateAlert("Note", "text", AlertType.Information, null);
            run.Phone.Wait(1f); // the achievements load (Back waits while the spinner runs)

            // Back closes the topmost thing first: the alert, then the sub-screen below it.
            run.Phone.Back();
            Assert.Null(UIManager.Instance.alertViewController.CurrentAlertView);
            Assert.Equal(1, UIManager.Instance.GetSubViewCount());

            run.Phone.Back();
            Assert.Equal(0, UIManager.Instance.GetSubViewCount());

            // With nothing left to close on Home, Back asks whether to quit; confirming records a
            // quit request.
            run.Phone.Back();
            var quit = UIManager.Instance.alertViewController.CurrentAlertView;
            Assert.Equal(LocalizationManager.Instance.GetText("QuitTheGame"), quit.descriptionText.text);
            run.Phone.Execute("call AlertView.RightButtonAction");
            Assert.True(Application.QuitRequested);
        }
    }
}
