/*
 * Checks that sample server replies parse into the game's API data classes. Each test signs in and
 * passes run.Answer a lambda that calls one APIHandler method. That method's callback hands only
 * the parsed object to done, and Answer returns it to the test. The success flags, counts and keys
 * in the callbacks are dropped. Each test then asserts one or two fields against the sample files.
 */
using System.Collections.Generic;
using API;
using Xunit;

namespace Game.Tests
{
    /// <summary>One server reply per area, parsed by the game's own API call into its data classes.</summary>
    public class ModelTests
    {
        /// <summary>
        /// Read on every access, so each test uses the handler of the GameManager that its own run
        /// created.
        /// </summary>
        static APIHandler Api => GameManager.getInstance().apiHandler;

        [Fact]
        public void StorePacksCarryTheirNamesAndPrices()
        {
            using var run = GameRun.SignedIn();
            // Only the list argument is forwarded to done; the remaining string arguments are
            // passed as the call expects them.
            var packs = run.Answer<List<PackDetail>>(done => Api.GetPacks(true, "0", "", "20", "false", (ok, count, list) => done(list)));
            Assert.Equal("Starter Pack", packs[0].nm);
            // The cast lets the assert compare against the int 250 whatever numeric type price
            // has.
            Assert.Equal(250, (int)packs[1].price);
        }

        [Fact]
        public void FriendsListCarriesNickNamesAndLevels()
        {
            using var run = GameRun.SignedIn();
            // From this callback only the list goes on; the count and key values are ignored.
            var friends = run.Answer<List<UserDetailsResponseModel>>(done => Api.GetFriendsList(true, "1", "20", "", (ok, list, count, key) => done(list)));
            Assert.Equal("CourtVision", friends[0].nick_name);
            Assert.Equal(7, friends[0].score.level);
        }

        [Fact]
        public void AlbumsCarryTheirNames()
        {
            using var run = GameRun.SignedIn();
            var albums = run.Answer<List<Album>>(done => Api.GetAlbums(true, "0", "20", (ok, list) => done(list)));
            // ConvertAll keeps the list's order, so the albums must arrive in the order the reply
            // gives them.
            Assert.Equal(new[] { "2023-24 Season", "Legends" }, albums.ConvertAll(a => a.nm));
        }

        [Fact]
        public void TeamsListCarriesTheTeams()
        {
            using var run = GameRun.SignedIn();
            var teams = run.Answer<TeamsZipModel>(done => Api.GetTeamsList(true, (ok, model) => done(model)));
            // Index 1 is the second team, so the test also depends on the reply's ordering.
            Assert.Equal("Mesa Coyotes", teams.list[1].FullTeamName);
        }

        [Fact]
        public void TradeDetailsCarryTheTraderAndTheCards()
        {
            using var run = GameRun.SignedIn();
            // The trade is fetched by id in the pending state; the message argument of the
            // callback is discarded.
            var trade = run.Answer<TradeResponse>(done => Api.GetTradeDetails("trd_2001", ETradeState.pending, true, (ok, t, message) => done(t)));
            Assert.Equal("CourtVision", trade.user_info.nick_name);
            Assert.Equal(1, trade.offered_cards_count);
        }

        [Fact]
        public void ContestScheduleCarriesWeeksAndMatches()
        {
            using var run = GameRun.SignedIn();
            // The time value in the callback is ignored; only the first contest and its match list
            // are checked.
            var content = run.Answer<Mobile.Contests.MobileContent>(done => Api.getScheduledMatches(true, (ok, c, time) => done(c)));
            Assert.Equal("Week 1", content.mobileContests[0].contest_name);
            Assert.NotEmpty(content.mobileContests[0].matches);
        }

        [Fact]
        public void BattleHistoryCarriesTheRankAndRecord()
        {
            using var run = GameRun.SignedIn();
            var history = run.Answer<BattleHistory>(done => Api.userbattlesHistory(true, (ok, h) => done(h)));
            // These are the same rank 12 and 6 wins that the Pack Wars screen shows in its record
            // tab.
            Assert.Equal(12, history.data.battle.rnk);
            Assert.Equal(6, history.data.battle.wins);
        }

        [Fact]
        public void CardHunterSettingsCarryTheMapKey()
        {
            using var run = GameRun.SignedIn();
            var settings = run.Answer<CardhunterSettings>(done => Api.GetCardHunterSettings(true, (ok, s) => done(s)));
            Assert.Equal("stand-in-map-key", settings.data.key);
        }
    }
}
