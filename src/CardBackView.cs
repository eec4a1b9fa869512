/*
 * Fills the back of a player card. The Card supplies the power rank, a duplicate-count badge, five
 * attribute values with fill bars, the name and the team logo. An optional CardBackDetail then
 * supplies two rows of seven position-specific stat lines, one for the game and one for the
 * season. It also supplies a date and matchup line that describes the next game once the current
 * game is closed, and the last game otherwise. Fields left unset keep whatever the prefab or a
 * previous call put there.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CardBackView : MonoBehaviour
{

	#region REFERENCE

	[Header ("Hand Refs")]
	public Text powerRankText;
	public Text noOfCardsText;
	public GameObject noOfCardsBG;

	[Space]
	[Header ("Top Right Info")]
	public Text playerPositionText;
	public Image teamLogo;

	[Space]
	[Header ("Top Left Info")]
	public Text speedText;
	public Text skillText;
	public Text powerText;
	public Text handsText;
	public Text strengthText;

	[Space]
	[Header ("Middle Panel Info")]
	public Text gpValueText;
	public Text dateText;
	public Text teamsText;
	/// <summary>
	/// Indexed 0 through 6 by SetView, so it needs at least seven Text entries.
	/// </summary>
	public Text[] gameInfo;
	public Text multiplier;
	public Text gameText;

	[Space]
	[Header ("Bottom Panel Info")]
	public Text gpAvgValueText;
	public Text playerName;
	public Text teamNameText;
	/// <summary>
	/// Mirrors gameInfo with season totals and also needs seven entries.
	/// </summary>
	public Text[] seasonInfo;
	public Image skillPercentageImage;
	public Image powerPercentageImage;
	public Image speedPercentageImage;
	public Image handsPercentageImage;
	public Image strengthPercentageImage;

	#endregion

	#region METHOD
	/// <summary>
	/// cardInfo is dereferenced at once and must not be null. cardDetail may be null, in which case
	/// only the card-level fields are refreshed and the stat, date and GP texts keep their earlier
	/// values.
	/// </summary>
	public void SetView (CardBackDetail cardDetail, Card cardInfo)
	{

		powerRankText.text = cardInfo.powRank.ToString ();
		// The badge is shown only for duplicates, so a count of 0 or 1 hides it.
		if (cardInfo.card_count > 1) {
			noOfCardsBG.SetActive (true);
			noOfCardsText.text = cardInfo.card_count.ToString ();
		} else {
			noOfCardsBG.SetActive (false);
		}

		speedText.text = cardInfo.speed.ToString ();
		skillText.text = cardInfo.skl.ToString ();
		powerText.text = cardInfo.pow.ToString ();
		handsText.text = cardInfo.hnds.ToString ();
		strengthText.text = cardInfo.strn.ToString ();

		// A multiplier of 2 renders as "2x".
		multiplier.text = cardInfo.mulplr + "x";

		// Attributes are scaled against 1000, so skl 750 gives a fill of 0.75. Image clamps
		// fillAmount to the 0–1 range, so values above 1000 show a full bar.
		skillPercentageImage.fillAmount = cardInfo.skl / 1000.0f;
		speedPercentageImage.fillAmount = cardInfo.speed / 1000.0f;
		handsPercentageImage.fillAmount = cardInfo.hnds / 1000.0f;
		strengthPercentageImage.fillAmount = cardInfo.strn / 1000.0f;
		powerPercentageImage.fillAmount = cardInfo.pow / 1000.0f;

		// An empty team name leaves the previous text in place.
		if (!string.IsNullOrEmpty (cardInfo.tmNm)) {
			teamNameText.text = cardInfo.tmNm;
		}

		// The full name is preferred, and the short name nm is the fallback.
		if (!string.IsNullOrEmpty (cardInfo.Card_Full_Name)) {
			playerName.text = cardInfo.Card_Full_Name;
		} else {
			playerName.text = cardInfo.nm;
		}
		// The logo is applied in the callback, possibly after SetView returns. A null sprite keeps
		// the current logo.
		GameManager.getInstance().GetTeamLogo(cardInfo.tmId.ToString(), (Sprite sprite) => {
			if (sprite != null) {
				teamLogo.sprite = sprite;
			}
		});

		if (cardDetail != null) {
			// The match is exact and case-sensitive. A position not listed here leaves all
			// fourteen stat texts unchanged.
			switch (cardDetail.playerPosition) {
				case "QB":
					gameInfo [0].text = "PASS ATT " + cardDetail.game.attempts;
					gameInfo [1].text = "PASS YDS " + cardDetail.game.yards;
					gameInfo [2].text = "COMPLETED " + cardDetail.game.completions;
					gameInfo [3].text = "PASS TDS " + cardDetail.game.touchdowns;
					gameInfo [4].text = "COMP% " + cardDetail.game.cmpPer;
					gameInfo [5].text = "QB RATE " + cardDetail.game.rating;
					gameInfo [6].text = "INT " + cardDetail.game.interceptions;

					seasonInfo [0].text = "PASS ATT " + cardDetail.season.attempts;
					seasonInfo [1].text = "PASS YDS " + cardDetail.season.yards;
					seasonInfo [2].text = "COMPLETED " + cardDetail.season.completions;
					seasonInfo [3].text = "PASS TDS " + cardDetail.season.touchdowns;
					seasonInfo [4].text = "COMP% " + cardDetail.season.cmpPer;
					seasonInfo [5].text = "QB RATE " + cardDetail.season.rating;
					seasonInfo [6].text = "INT " + cardDetail.season.interceptions;
					break;

				// RB mixes receiving and rushing figures. AVG RUSH ATT comes from ydsAtt.
				case "RB":
					gameInfo [0].text = "REC " + cardDetail.game.receivingReceptions;
					gameInfo [1].text = "REC YDS " + cardDetail.game.receivingYards;
					gameInfo [2].text = "REC TDS " + cardDetail.game.receivingtouchdowns;
					gameInfo [3].text = "RUSH ATT " + cardDetail.game.rushingAttempts;
					gameInfo [4].text = "RUSH YDS " + cardDetail.game.rushingYards;
					gameInfo [5].text = "RUSH TDS " + cardDetail.game.rushingTouchdowns;
					gameInfo [6].text = "AVG RUSH ATT " + cardDetail.game.ydsAtt;

					seasonInfo [0].text = "REC " + cardDetail.season.receivingReceptions;
					seasonInfo [1].text = "REC YDS " + cardDetail.season.receivingYards;
					seasonInfo [2].text = "REC TDS " + cardDetail.season.receivingtouchdowns;
					seasonInfo [3].text = "RUSH ATT " + cardDetail.season.rushingAttempts;
					seasonInfo [4].text = "RUSH YDS " + cardDetail.season.rushingYards;
					seasonInfo [5].text = "RUSH TDS " + cardDetail.season.rushingTouchdowns;
					seasonInfo [6].text = "AVG RUSH ATT " + cardDetail.season.ydsAtt;
					break;

				// REC reads the generic yards and touchdowns fields, the same fields QB shows as
				// passing yards and touchdowns.
				case "REC":
					gameInfo [0].text = "REC YDS " + cardDetail.game.yards;
					gameInfo [1].text = "REC TDS " + cardDetail.game.touchdowns;
					gameInfo [2].text = "TARGET " + cardDetail.game.targets;
					gameInfo [3].text = "LONG " + cardDetail.game.longest;
					gameInfo [4].text = "YAC " + cardDetail.game.yardsAfterCatch;
					gameInfo [5].text = "REC " + cardDetail.game.receptions;
					gameInfo [6].text = "YDS REC " + cardDetail.game.avgYards;

					seasonInfo [0].text = "REC YDS " + cardDetail.season.yards;
					seasonInfo [1].text = "REC TDS " + cardDetail.season.touchdowns;
					seasonInfo [2].text = "TARGET " + cardDetail.season.targets;
					seasonInfo [3].text = "LONG " + cardDetail.season.longest;
					seasonInfo [4].text = "YAC " + cardDetail.season.yardsAfterCatch;
					seasonInfo [5].text = "REC " + cardDetail.season.receptions;
					seasonInfo [6].text = "YDS REC " + cardDetail.season.avgYards;
					break;

				// DEF shows defensive counters in the same seven slots.
				case "DEF":
					gameInfo [0].text = "FUM REC " + cardDetail.game.fumbleRecoveries;
					gameInfo [1].text = "PASS DEF " + cardDetail.game.passesDefended;
					gameInfo [2].text = "INT YDS " + cardDetail.game.intReturnsYards;
					gameInfo [3].text = "TCKL " + cardDetail.game.tackles;
					gameInfo [4].text = "INT " + cardDetail.game.interceptions;
					gameInfo [5].text = "SACK " + cardDetail.game.sacks;
					gameInfo [6].text = "FORCE FUM " + cardDetail.game.forcedFumbles;

					seasonInfo [0].text = "FUM REC " + cardDetail.season.fumbleRecoveries;
					seasonInfo [1].text = "PASS DEF " + cardDetail.season.passesDefended;
					seasonInfo [2].text = "INT YDS " + cardDetail.season.intReturnsYards;
					seasonInfo [3].text = "TCKL " + cardDetail.season.tackles;
					seasonInfo [4].text = "INT " + cardDetail.season.interceptions;
					seasonInfo [5].text = "SACK " + cardDetail.season.sacks;
					seasonInfo [6].text = "FORCE FUM " + cardDetail.season.forcedFumbles;
					break;

				// K shows extra-point and field-goal figures, where XPA, XPM and XPB are attempts,
				// made and blocked.
				case "K":
					gameInfo [0].text = "XPA " + cardDetail.game.xpAttempts;
					gameInfo [1].text = "XPM " + cardDetail.game.xpMade;
					gameInfo [2].text = "XPB " + cardDetail.game.xpblocked;
					gameInfo [3].text = "FGA " + cardDetail.game.fgAttempts;
					gameInfo [4].text = "FGM " + cardDetail.game.fgMade;
					gameInfo [5].text = "FG LONG " + cardDetail.game.fgLongest;
					gameInfo [6].text = "FG AVG " + cardDetail.game.fgAvgYards;

					seasonInfo [0].text = "XPA " + cardDetail.season.xpAttempts;
					seasonInfo [1].text = "XPM " + cardDetail.season.xpMade;
					seasonInfo [2].text = "XPB " + cardDetail.season.xpblocked;
					seasonInfo [3].text = "FGA " + cardDetail.season.fgAttempts;
					seasonInfo [4].text = "FGM " + cardDetail.season.fgMade;
					seasonInfo [5].text = "FG LONG " + cardDetail.season.fgLongest;
					seasonInfo [6].text = "FG AVG " + cardDetail.season.fgAvgYards;
					break;
			}
			// The position label is only overwritten when a position is supplied.
			if (!string.IsNullOrEmpty (cardDetail.playerPosition)) {
				playerPositionText.text = cardDetail.playerPosition;
			}

			// A "closed" game switches the middle panel to the next scheduled game under an
			// "upcoming" label. Any other status shows the last game under a "live" label.
			if (cardDetail.game.gameStatus == "closed") {
				// A scheduled time of 0 means there is no next game, so both date and teams are
				// blanked.
				if (cardDetail.next_game.scheduled == 0) {
					dateText.text = string.Empty;
					teamsText.text = string.Empty;
				} else {
					// The Unix seconds value is converted by TimeCalculation. ToShortDateString
					// formats it using the current culture.
					DateTime time = TimeCalculation.FromUnixTime (cardDetail.next_game.scheduled);
					dateText.text = time.ToShortDateString ();
					
					// Both team names are required. If either is missing, teamsText keeps its old
					// value, even though the date was updated.
					if (!string.IsNullOrEmpty (cardDetail.next_game.home_team_name) && !string.IsNullOrEmpty (cardDetail.next_game.away_team_name))
						teamsText.text = cardDetail.next_game.home_team_name + LocalizationManager.Instance.GetText("vs") + cardDetail.next_game.away_team_name;
				}
				// The localized "upcoming" text has "!" replaced by ":" and is uppercased. A
				// missing key falls back to "UPCOMING".
				gameText.text = LocalizationManager.Instance.GetText ("upcoming").Replace("!", ":").ToUpper();
			}
			else {
				// A lastGameTime of 0 means there is no previous game to show.
				if (cardDetail.lastGameTime == 0) {
					dateText.text = string.Empty;
					teamsText.text = string.Empty;
				} else {
					DateTime time = TimeCalculation.FromUnixTime (cardDetail.lastGameTime);
					dateText.text = time.ToShortDateString ();
					if (!string.IsNullOrEmpty (cardDetail.teamName) && !string.IsNullOrEmpty (cardDetail.lastGameOpponent))
						teamsText.text = cardDetail.teamName + LocalizationManager.Instance.GetText("vs") + cardDetail.lastGameOpponent;
				}
				// Produces "LIVE:" when the key is missing, because GetText returns the key
				// itself.
				gameText.text = LocalizationManager.Instance.GetText ("live").ToUpper() + ":";
			}

			// Average and current GP are shown as their default ToString output.
			gpAvgValueText.text = cardDetail.averageGP.ToString ();
			gpValueText.text = cardDetail.GP.ToString ();
		}
	}

	#endregion
}
