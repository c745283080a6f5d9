/*
 * Exchanges bills for coins at one bill per 1000 coins. Each buy button records an amount and
 * shows a popup, either a shortage notice or a confirmation. Confirming with the "buy" token calls
 * the server. The success handler stores the coin and note totals the server returns and refreshes
 * the HUD counter. Server handlers are attached in OnEnable and removed in OnDisable.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class BillsForMoney : MonoBehaviour {

    /// <summary>
    /// Kept from Buy until the popup answer arrives, because onYes reads bills when it calls the
    /// server.
    /// </summary>
    private int bills;
    private int money;

    public void Buy1000()
    {
        Buy(1, 1000);
    }

    public void Buy5000()
    {
        Buy(5, 5000);
    }

    public void Buy10000()
    {
        Buy(10, 10000);
    }

    public void Buy20000()
    {
        Buy(20, 20000);
    }

    public void Buy50000()
    {
        Buy(50, 50000);
    }

	public void Close()
	{
        AudioManager.Instance.PlayFX("fx_drag", 0.8f);

        DestroyImmediate(gameObject);
	}

    void Buy(int bills, int money)
    {
        this.bills = bills;
        this.money = money;

        // The wallet entry at index 1 is checked against the cost. Holding 3 and buying 5 gives
        // -2, which shows the failure popup.
        if (User.GetWallet()[1] - bills < 0)
        {
            Utils.showPopUp(gameObject, "Panel", "buyFailed",
                "No tienes billetes", "No tienes billetes para poder canjear!",
                true, "hud_purchase_money", false, string.Empty, true, true,
                string.Empty, string.Empty, false, true, Utils.PopUpAlign.CENTER);
        }
        else
        {
            Utils.showPopUp(gameObject, "Panel", "buy",
                "Confirmar Compra", "Vas a comprar " + money + " monedas por " + bills + " billetes.",
                true, "hud_purchase_money", false, string.Empty, true, true,
                string.Empty, string.Empty, false, true, Utils.PopUpAlign.CENTER);
        }
    }

    /// <summary>
    /// Called by the popup with its token. Only "buy" starts the exchange, so confirming
    /// "buyFailed" does nothing.
    /// </summary>
    public void onYes(string token)
    {
        if (token == "buy")
        {
            // The loading state stays on until the success or failure callback turns it off.
            Utils.setLoading(true);

            Server.ExchangeNotes(bills);
        }
    }

    public void OnEnable()
    {
        Server.exchangeNotesSuccess += ExChangeNotesSuccess;
        Server.exchangeNotesFailed += ExChangeNotesFailed;
    }

    public void OnDisable()
    {
        Server.exchangeNotesSuccess -= ExChangeNotesSuccess;
        Server.exchangeNotesFailed -= ExChangeNotesFailed;
    }

    private void ExChangeNotesSuccess(string result)
    {
        IDictionary dic = (IDictionary)MiniJSON.Json.Deserialize(result);

        Utils.setLoading(false);

        // Overwrites the local totals with the server's values instead of adding to them.
        User.SetCoins(Convert.ToInt32(dic["coins"]));
        User.SetNotes(Convert.ToInt32(dic["notes"]));

        CoinsCount coinsCount = HUDManager.Instance.GetCoinsCount();

        // The HUD may have no coin counter, so the refresh is skipped when none is found.
        if (coinsCount != null)
        {
            coinsCount.UpdateCount();
        }
    }

    private void ExChangeNotesFailed(int errorCode, string result)
    {
        Utils.setLoading(false);
    }

}
