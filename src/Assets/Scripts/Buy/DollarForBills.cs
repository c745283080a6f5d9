/*
 * Shows five priced purchase buttons, opens a PayPal checkout in the browser for the chosen one,
 * and polls the game server until it reports the outcome. Prices arrive through the
 * Server.getPurchaseablesSuccess event after Start requests them, and until then blockInput keeps
 * every Buy button inert. Buy builds the checkout URL, shows a waiting popup and starts polling
 * every two seconds. Each poll result either keeps polling, reports failure, or updates the user's
 * coins and notes. The static Server events are subscribed in OnEnable and released in OnDisable,
 * and CancelInvoke ends polling on every terminal outcome.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

public class DollarForBills : MonoBehaviour {

    public UILabel[] pricesLabels;
    public UISprite[] purchaseIcons;
    
    /// <summary>
    /// Maps a name from productNames to its price text. It is filled only by
    /// Server_getPurchaseablesSuccess, and the Buy methods read it, so they must stay blocked until
    /// it is filled.
    /// </summary>
    Dictionary<string,string> purchaseableprices = new Dictionary<string, string>();
    
    bool blockInput = true;

	/// <summary>
	/// Entry i is the name for server id i, so only ids 0 to 4 can be stored.
	/// </summary>
	string[] productNames = new string[] {"0","1","2","3","4"};

	/// <summary>
	/// Unity runs OnEnable before Start, so the result handlers are already subscribed when the
	/// request is sent.
	/// </summary>
	public void Start () {
        foreach (UISprite sp in purchaseIcons) { 
            sp.spriteName = "icon_PayPal";
            sp.MakePixelPerfect();
        }

        // Obtener un dictionary de todos los productos que se pueden comprar paginados por json
        Server.GetPurchaseables();
	}

    public void OnEnable() {

        // Server events
        Server.getPurchaseablesSuccess += Server_getPurchaseablesSuccess;
        Server.getPurchaseablesFailed += Server_getPurchaseablesFailed;

        Server.getProcessedPurchasesSuccess += Server_getProcessedPurchasesSuccess;
        Server.getProcessedPurchasesFailed += Server_getProcessedPurchasesFailed;
    }
    
    public void OnDisable() {
        // The events are static, so without these removals a destroyed panel would still receive
        // server callbacks.
        Server.getPurchaseablesSuccess -= Server_getPurchaseablesSuccess;
        Server.getPurchaseablesFailed -= Server_getPurchaseablesFailed;

        Server.getProcessedPurchasesSuccess -= Server_getProcessedPurchasesSuccess;
        Server.getProcessedPurchasesFailed -= Server_getProcessedPurchasesFailed;
    }

    void Server_getPurchaseablesSuccess (string result)
    {
        // The result is expected to be a JSON array of objects with id and price fields.
        IList purchaseables = Json.Deserialize (result) as IList;
        if (purchaseables.Count < 1) { 
            Utils.showPopUp (this.gameObject, "Panel", "Error", "Error", Localization.instance.Get ("DollarForBillsGetPurchaseablesFailed"), false, string.Empty, false, string.Empty, true, false, Localization.instance.Get ("Button_Label_Acept"), string.Empty, false, true, Utils.PopUpAlign.CENTER);
            return;
        }

        // Save in dictionary instance price for purchaseable (if there's enough places in productNames)
        foreach (IDictionary p in purchaseables) {
            int id = Convert.ToInt32(p["id"]);

            // Damned json formats doubles as objects...
            string price = "" + Convert.ToDouble(p["price"]);

            // An id of 5 or more has no name slot, so the loop stops at the first such entry and
            // leaves every later entry unread.
            if ((id + 1) > productNames.Length)
                break;

            purchaseableprices[productNames[id]] = price;
        }

        // Actualizar los precios de los items
        for (int i = 0; i < pricesLabels.Length; ++i)
        {
            // Label i shows the price of product i, e.g. a price of 4.5 gives "4.5€". A price must
            // be stored for every label index.
            pricesLabels[i].text = "" + purchaseableprices[productNames[i]] + "€";
        }
        
        // Buttons become active only after the prices are shown.
        blockInput = false;
    }

    void Server_getPurchaseablesFailed (int errorCode, string message) {
        Debug.Log (Localization.instance.Get ("DollarForBillsGetPurchaseablesFailed") + " " + errorCode + " " + message);
        Utils.showPopUp (this.gameObject, "Panel", "Error", "Error", Localization.instance.Get ("DollarForBillsGetPurchaseablesFailed"), false, string.Empty, false, string.Empty, true, false, Localization.instance.Get ("Button_Label_Acept"), string.Empty, false, true, Utils.PopUpAlign.CENTER);
    }

    public void Close() {
        DestroyImmediate(gameObject);
    }

    /// <summary>
    /// Buy1 to Buy5 map to products 0 to 4, and each one ignores clicks while blockInput is set.
    /// </summary>
    public void Buy1()
    {
        if (blockInput)
            return;

        // Llamar a buy con los parametros del objeto y con su precio
        Buy(0,productNames[0],purchaseableprices[productNames[0]]);
    }

    public void Buy2()
    {
        if (blockInput)
            return;

        Buy(1,productNames[1],purchaseableprices[productNames[1]]);
    }

    public void Buy3()
    {
        if (blockInput)
            return;

        Buy(2,productNames[2],purchaseableprices[productNames[2]]);
    }

    public void Buy4()
    {
        if (blockInput)
            return;

        Buy(3,productNames[3],purchaseableprices[productNames[3]]);
    }

    public void Buy5()
    {
        if (blockInput)
            return;

        Buy(4,productNames[4],purchaseableprices[productNames[4]]);
    }
    
    void Buy(int product_id, string product_name, string price) {
        string item_number = "" + product_id;
        string item_name = "Guadalingo Notes";
        string amount = price;
        string return_target = "http://www.vendor.example";
        
        // Hashes the id and price joined as text, e.g. id 2 with price "4.99" hashes "24.99". The
        // 40-character hex digest travels inside the notify URL.
        string item_hash = SHA1HashStringForUTF8String("" + product_id + price);

        // The notify URL is escaped so that its own ?, = and & do not split the outer query
        // string.
        string paypalIPN = URLEncode(Server.getGameServerURL() + "paypalipn?token=" + User.GetAccessToken() + "&item_hash=" + item_hash);
        
        string paypalsandboxURL = "https://www.sandbox.paypal.com/cgi-bin/webscr?cmd=_xclick&no_shipping=1&no_note=1&currency_code=EUR&custom=" + User.GetPlayerID() + "&business=info@seller.example&notify_url=" + paypalIPN + "&amount=" + amount + "&item_name=" + item_name + "&item_number=" + item_number + "&return=" + return_target + "&cancel_return=";
        
        Application.OpenURL(paypalsandboxURL);

        // This waiting popup carries the PayPal token, so its button reaches onYes, which stops
        // polling. Polling then calls PollForPurchases every two seconds, starting after a
        // two-second delay.
        Utils.showPopUp (this.gameObject, "Panel", "PayPal", Localization.instance.Get("PayPalPopUpTitle"), Localization.instance.Get("PayPalPopUpDescription"), false, string.Empty, false, string.Empty, true, false, Localization.instance.Get ("PayPalPopUpCancel"), string.Empty, false, false, Utils.PopUpAlign.CENTER);

        // Polling while purchase get processed
		InvokeRepeating("PollForPurchases", 2.0f, 2.0f);
    }

    public void PollForPurchases() {
        Server.GetProcessedPurchases ();
    }

    void Server_getProcessedPurchasesSuccess (string result)
    {
        // Expects an object holding a purchases list and a user object.
        IDictionary d = Json.Deserialize(result) as IDictionary;
        
        IList purchases = d["purchases"] as IList;

        // An absent or empty list means nothing has been processed yet, so polling continues and
        // nothing is shown.
        if (purchases != null && purchases.Count > 0) {

            foreach (IDictionary p in purchases) {

                string tok = (string) p["status"];
                
                // Any purchase whose status is not Completed stops polling and reports failure,
                // even when other purchases completed.
                if (tok != "Completed") {
                    CancelInvoke();

                    Utils.showPopUp (this.gameObject, "Panel", "Error", Localization.instance.Get("PayPalPopUpTitle"), Localization.instance.Get("PayPalFailedMessage"), false, string.Empty, false, string.Empty, true, false, Localization.instance.Get ("Button_Label_Acept"), string.Empty, false, true, Utils.PopUpAlign.CENTER);
                    
                    return;
                }
            }

            CancelInvoke();

            // The totals reported by the server are passed to User, then the HUD counter is
            // refreshed if one exists.
            IDictionary user = d["user"] as IDictionary;
            int coins = Convert.ToInt32(user["coins"]);
            User.SetCoins(coins);
            int notes = Convert.ToInt32(user["notes"]);
            User.SetNotes(notes);
            
            CoinsCount cCount = HUDManager.Instance.GetCoinsCount();
            if (cCount != null){
                cCount.UpdateCount();
            }

            Utils.showPopUp (this.gameObject, "Panel", "Success", Localization.instance.Get("PayPalPopUpTitle"), Localization.instance.Get("PayPalSuccessMessage"), false, string.Empty, false, string.Empty, true, false, Localization.instance.Get ("Button_Label_Acept"), string.Empty, false, true, Utils.PopUpAlign.CENTER);
        }
    }

    void Server_getProcessedPurchasesFailed (int errorCode, string message)
    {
        Debug.Log (Localization.instance.Get ("PayPalFailedMessage") + " " + errorCode + " " + message);
        // A failed poll ends polling at once, with no retry.
        CancelInvoke ();
        Utils.showPopUp (this.gameObject, "Panel", "Error", Localization.instance.Get("PayPalPopUpTitle"), Localization.instance.Get("PayPalFailedMessage"), false, string.Empty, false, string.Empty, true, false, Localization.instance.Get ("Button_Label_Acept"), string.Empty, false, true, Utils.PopUpAlign.CENTER);
    }

    /// <summary>
    /// Escapes only :, /, ?, = and &amp;, e.g. "a=b&amp;c" becomes "a%3Db%26c". Every other
    /// character passes through unchanged.
    /// </summary>
    string URLEncode(string url) {
        url = url.Replace(":","%3A");
        url = url.Replace("/","%2F");
        url = url.Replace("?","%3F");
        url = url.Replace("=","%3D");
        url = url.Replace("&","%26");
        return url;
    }

    public static string SHA1HashStringForUTF8String(string s)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(s);
        
        var sha1 = SHA1.Create();
        byte[] hashBytes = sha1.ComputeHash(bytes);
        
        return HexStringFromBytes(hashBytes);
    }
    
    /// <summary>
    /// Writes two lowercase hex digits per byte, e.g. 10 becomes "0a", so a 20-byte SHA-1 hash
    /// gives 40 characters.
    /// </summary>
    public static string HexStringFromBytes(byte[] bytes)
    {
        var sb = new StringBuilder();
        foreach (byte b in bytes)
        {
            var hex = b.ToString("x2");
            sb.Append(hex);
        }
        return sb.ToString();
    }

    /// <summary>
    /// token is the string given as the third showPopUp argument. PayPal cancels polling, Error
    /// closes the panel, and Success does nothing.
    /// </summary>
    public void onYes(string token)
    {
        if (token == "PayPal") {
            // Cancel
            CancelInvoke ();
        } else if (token == "Error") {
            DestroyImmediate (gameObject);
        } else if (token == "Success") {
            
        }
    }
}
