// The game's arena power-up screen: the player's power-ups (bars, juice, boosts) with their counts,
// the one chosen to apply, the cards tapped to receive it, and the grid of the player's cards whose
// energy went down in battle.
using System.Collections.Generic;
using frame8.ScrollRectItemsAdapter.Util.GridView;
using UnityEngine;
using UnityEngine.UI;

namespace frame8.ScrollRectItemsAdapter.GridExample
{
    /// <summary>
    /// instance is the screen while it is shown, which is how a card cell knows that a tap applies the
    /// chosen power (GameManager.selectedPower) rather than opening the card. Each power is a button
    /// with an EnergyManager; tapping it chooses that power. getAllcombosUserHave fetches the counts
    /// (also after a purchase, through GameManager.powerUpPerchased); with updateAction the chosen
    /// power's action runs again (EnergyManager.UpdateActions) with the new counts. Reset drops the
    /// choice and the tapped cards. The grid shows one SmallCardCell per tired card, loaded for the
    /// arena with this screen as its combo view (the cell's energy button opens the big card, where a
    /// power is applied).
    /// </summary>
    public class ArenaComboPowerUpView : GridAdapter<GridParams, CellViewsHolder>
    {
        public static ArenaComboPowerUpView instance;
        /// <summary>One icon per power, by EnergyManager.index.</summary>
        public Sprite[] powerupicons;
        /// <summary>The power buttons, in the big card's order: bars, juice, boosts.</summary>
        public EnergyManager[] powers;

        List<Card> cards = new List<Card>();

        protected override void Awake()
        {
            base.Awake();
            if (powers == null)
            {
                powers = new EnergyManager[0];
            }
            for (int i = 0; i < powers.Length; i++)
            {
                EnergyManager power = powers[i];
                if (power != null && i <= (int)PowerType.boost)
                {
                    power.powerType = (PowerType)i;
                    power.index = i;
                }
                Button button = power != null ? power.GetComponent<Button>() : null;
                if (button != null)
                {
                    button.onClick.AddListener(() => SelectPower(power));
                }
            }
        }

        void OnEnable()
        {
            instance = this;
            GameManager.getInstance().powerUpPerchased += getAllcombosUserHave;
            getAllcombosUserHave(false);
            LoadCards();
        }

        void OnDisable()
        {
            if (instance == this)
            {
                instance = null;
            }
            GameManager gameManager = GameManager.getInstance();
            if (gameManager != null)
            {
                gameManager.powerUpPerchased -= getAllcombosUserHave;
                Reset();
            }
        }

        /// <summary>The player's cards whose energy went down in battle, one cell each.</summary>
        void LoadCards()
        {
            GameManager.getInstance().apiHandler.Getslistofcardswhoseenergygotreduced(true, "0", "500", "false", (bool isSuccess, plRes response) =>
            {
                if (!isSuccess || this == null)
                {
                    return;
                }
                cards = response.data;
                ResetItems(cards.Count);
            });
        }

        protected override void UpdateCellViewsHolder(CellViewsHolder viewsHolder)
        {
            SmallCardCell cell = viewsHolder.views.GetComponent<SmallCardCell>();
            if (cell == null)
            {
                cell = viewsHolder.root.GetComponentInChildren<SmallCardCell>();
            }
            if (cell != null)
            {
                cell.LoadNew(cards[viewsHolder.ItemIndex], viewsHolder.ItemIndex, true, false, null, null, true, this);
            }
        }

        /// <summary>
        /// Fetches the player's power-up counts and each power's hours, keeps them in
        /// GameManager.powerData and shows them on the buttons: a power in stock shows its count and
        /// can be chosen, one out of stock offers its buy button.
        /// </summary>
        public void getAllcombosUserHave(bool updateAction = true)
        {
            GameManager.getInstance().apiHandler.getPOwerUpBoosts(true, (bool isSuccess, powerUpsResponse response) =>
            {
                if (!isSuccess || this == null || response == null || response.data == null)
                {
                    return;
                }
                GameManager gameManager = GameManager.getInstance();
                gameManager.powerData = response.data;
                for (int i = 0; i < powers.Length; i++)
                {
                    if (powers[i] == null)
                    {
                        continue;
                    }
                    switch (powers[i].powerType)
                    {
                        case PowerType.bars:
                            powers[i].timeToReduce = response.data.b_t;
                            ShowCount(powers[i], response.data.b);
                            break;
                        case PowerType.jucs:
                            powers[i].timeToReduce = response.data.j_t;
                            ShowCount(powers[i], response.data.j);
                            break;
                        case PowerType.boost:
                            powers[i].timeToReduce = response.data.bt_t;
                            ShowCount(powers[i], response.data.bt);
                            break;
                    }
                }
                if (updateAction && gameManager.selectedPower != null && System.Array.IndexOf(powers, gameManager.selectedPower) >= 0)
                {
                    gameManager.selectedPower.UpdateActions();
                }
            });
        }

        /// <summary>
        /// Drops the chosen power and the cards tapped for it: none is chosen or selected any more,
        /// and nothing is waiting to be applied.
        /// </summary>
        public void Reset()
        {
            GameManager gameManager = GameManager.getInstance();
            gameManager.selectedPower = null;
            for (int i = 0; i < gameManager.comboscards.Count; i++)
            {
                gameManager.comboscards[i].isCardSelected = false;
            }
            gameManager.comboscards.Clear();
            if (gameManager.powerAppliedModel != null)
            {
                gameManager.powerAppliedModel.attributes.Clear();
            }
            ShowChosen(null);
        }

        void SelectPower(EnergyManager power)
        {
            GameManager.getInstance().selectedPower = power;
            ShowChosen(power);
        }

        /// <summary>Lights the chosen power's frame and no other.</summary>
        void ShowChosen(EnergyManager chosen)
        {
            for (int i = 0; i < powers.Length; i++)
            {
                if (powers[i] == null)
                {
                    continue;
                }
                Transform glow = powers[i].transform.Find("PowerFrame/FrameGlow");
                if (glow != null)
                {
                    glow.gameObject.SetActive(powers[i] == chosen);
                }
            }
        }

        static void ShowCount(EnergyManager power, int count)
        {
            Transform buyButton = power.transform.Find("BuyButton");
            Transform tag = power.transform.Find("PowerFrame/Tag");
            Button button = power.GetComponent<Button>();
            if (buyButton != null)
            {
                buyButton.gameObject.SetActive(count <= 0);
            }
            if (tag != null)
            {
                tag.gameObject.SetActive(count > 0);
                if (count > 0)
                {
                    tag.GetChild(0).GetComponent<Text>().text = count.ToString();
                }
            }
            if (button != null)
            {
                button.interactable = count > 0;
            }
        }
    }
}
