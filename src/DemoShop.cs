/*
 * Runs a small login-and-shop screen on Unity's immediate-mode GUI, buying items by raising their
 * inventory quantity and charging the user's coins. It subscribes to CBManager events once the
 * manager exists, and replies arrive through those handlers, which store the player or inventory
 * and clear the busy flag. OnGUI draws the login form until a player is set, then the shop and
 * inventory, and turns a pending purchaseItem into an inventory update. A purchase runs as: a
 * click sets purchaseItem, OnGUI checks coins and updates the item, then OnInventoryUpdated
 * charges coins and saves the user.
 */
using UnityEngine;
using System.Collections;

public class DemoShop : MonoBehaviour {

    [System.Serializable]
    public class ShopItem
    {
        public string productId;
        public string name;
        public int price;
    }

    public ShopItem[] purchasableItems;

    /// <summary>
    /// True while a request is pending; OnGUI then draws only the wait label.
    /// </summary>
    bool busy;
    MyUser player;
    CBInventory[] inventoryItems;
    ShopItem purchaseItem;
    string textLog = string.Empty;

    string loginUsername = string.Empty;
    string loginPassword = string.Empty;
        
    void Start()
    {
        player = null;
        inventoryItems = new CBInventory[0];
        purchaseItem = null;
    }

    void OnEnable()
    {
		StartCoroutine( RegisterCombuEvents() );
    }

    void OnDisable()
    {
        UnregisterCombuEvents();
    }
	
	/// <summary>
	/// Polls once per frame until CBManager.instance exists, so enabling this before the manager is
	/// created still ends up subscribed.
	/// </summary>
	IEnumerator RegisterCombuEvents()
	{
		while ( CBManager.instance == null )
		{
			yield return null;
		}

		CBManager.instance.OnLogin += OnUserLogin;
		CBManager.instance.OnUpdateUser += OnUserUpdate;
		CBManager.instance.OnInventoryLoaded += OnInventoryLoaded;
		CBManager.instance.OnInventoryUpdated += OnInventoryUpdated;      
	}
	
	void UnregisterCombuEvents()
	{
		if ( CBManager.instance == null ) return;
		CBManager.instance.OnLogin -= OnUserLogin;
		CBManager.instance.OnUpdateUser -= OnUserUpdate;
		CBManager.instance.OnInventoryLoaded -= OnInventoryLoaded;
		CBManager.instance.OnInventoryUpdated -= OnInventoryUpdated; 
	}

    #region Combu Events

    void OnUserLogin(CBUser user, string error)
    {
        Debug.LogWarning("*** User logged in ***");

        if(user != null)
        {
            // The cast relies on the login having created a MyUser, as Login<MyUser> requests.
            player = (MyUser) user;
            player.LoadInventory();
        }
        else
        {
            textLog = "ERROR: " + error;
        }
        
        busy = false;
    }

    void OnUserUpdate(CBUser user, string error)
    {
        Debug.LogWarning("*** User updated ***");

        player = (MyUser) user;

        if(player != null)
        {
            player.LoadInventory();
        }

        busy = false;
    }

    void OnInventoryLoaded(CBInventory[] items, string error)
    {
        Debug.LogWarning(string.Format("*** Inventory items loaded: {0} ***", items.Length));

        inventoryItems = items;

        busy = false;
    }

    void OnInventoryUpdated(bool success, string error)
    {
        Debug.LogWarning(string.Format("*** Inventory item updated: {0} ***", success));

        // Example: 50 coins and a price of 30 leave 20, which UpdateUser then sends. busy stays
        // true on this branch and is cleared only by another handler.
        if(success)
        {
            textLog = "You purchased " + purchaseItem.name;
            player.Coins -= purchaseItem.price;

            CBManager.instance.UpdateUser(player);
            purchaseItem = null;
        }
        else
        {
            // The local quantity was already incremented in OnGUI, so the inventory is reloaded to
            // let OnInventoryLoaded replace the local list.
            textLog = "Failed to purchase " + purchaseItem.name;
            purchaseItem = null;
            player.LoadInventory();
            busy = false;
        }
    }

    #endregion

    //display GUI
    void OnGUI()
    {
        if (busy)
        {
            GUI.Label(new Rect((Screen.width - 200) / 2, (Screen.height - 20) / 2, 200, 20), "Please wait...");
            return;
        }

        if (player == null)
        {
            DisplayLoginUser();
            return;
        }

        DisplayShop();
        DisplayInventory();
        
        // OnGUI runs several times per frame; setting busy before Update makes later passes stop
        // at the top, so one click buys once.
        if(purchaseItem != null)
        {
            // For example 20 coins against a price of 30 cancels the purchase without any request.
            if (player.Coins < purchaseItem.price)
            {
                textLog = "You haven't enough coins to purchase this item";
                purchaseItem = null;
                return;
            }

            Debug.Log("try purchase");
            busy = true;
            textLog = string.Empty;

            CBInventory item = null;
            // Items are matched by display name, not productId; with no match a new item carrying
            // only the name is created.
            foreach(CBInventory obj in inventoryItems)
            {
                if(obj.name.Equals(purchaseItem.name))
                {
                    item = obj;
                    break;
                }
            }

            if(item == null)
            {
                item = new CBInventory();
                item.name = purchaseItem.name;
            }

            item.quantity++;
            item.Update();
        }
    }

    void DisplayLoginUser()
    {
        GUILayout.BeginArea(new Rect((Screen.width - 300) / 2 , (Screen.height - 100) / 2 , 300, 100));

        GUI.color = Color.yellow;
        GUILayout.Label("LOGIN");
        GUI.color = Color.white;

        GUILayout.BeginHorizontal();
        GUILayout.Label("Username:", GUILayout.Width(80));
        loginUsername = GUILayout.TextField(loginUsername);
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("Password:", GUILayout.Width(80));
        loginPassword = GUILayout.PasswordField(loginPassword, '*');
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();

        if (!string.IsNullOrEmpty(textLog))
        {
            GUI.color = Color.red;
            GUILayout.Label(textLog);
            GUI.color = Color.white;
        }

        if (GUILayout.Button("Login"))
        {
            if (string.IsNullOrEmpty(loginUsername) || string.IsNullOrEmpty(loginPassword))
            {
                textLog = "Enter Username and Password";
            }
            else
            {
                busy = true;
                textLog = string.Empty;
                CBManager.instance.Login<MyUser>(loginUsername, loginPassword);
            }
        }

        GUILayout.EndHorizontal();
        
        GUILayout.EndArea();
    }

    void DisplayShop()
    {
        GUILayout.BeginArea(new Rect(0, 0, Screen.width / 2, Screen.height));

        GUILayout.Label(textLog);

        GUILayout.Space(15);

        foreach (ShopItem item in purchasableItems)
        {
            // Clicking only records the choice; the purchase itself runs later in OnGUI.
            if (GUILayout.Button(item.name + " (Price: " + item.price + ")"))
            {
                purchaseItem = item;
                Debug.Log("clicked item");
            }
        }

        GUILayout.EndArea();
    }

    void DisplayInventory()
    {
        GUILayout.BeginArea(new Rect(Screen.width / 2 + 10, 0, Screen.width / 2, Screen.height));

        GUILayout.Label("You have " + player.Coins + " coins");

        GUILayout.Space(15);

        // Start sets an empty array, so this branch shows until the first inventory load.
        if (inventoryItems.Length == 0)
        {
            GUILayout.Label("No items in your inventory");
        }
        else
        {
            foreach (CBInventory item in inventoryItems)
            {
                GUILayout.Label("x" + item.quantity + " " + item.name);
            }
        }

        GUILayout.EndArea();
    }
}
