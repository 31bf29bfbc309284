/*
 * Runs the vehicle shop. OnEnable subscribes to transaction updates, starts at the saved vehicle
 * and asks the store for every vehicle's price. Each change of selection, price or transaction
 * goes through UpdateState, which shows Use, Buy or a status line. Use saves the chosen unlocked
 * vehicle and Buy starts a payment. Buttons stay disabled during a payment and during the
 * fade-out, and OnTransactionUpdate re-enables them when the payment for the shown vehicle
 * settles.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

public class VehicleScreen : MonoBehaviour
{
    /// <summary>
    /// Index into vehicles.data of the shown vehicle; it stays -1 only until OnEnable reads the
    /// saved choice.
    /// </summary>
    int selection = -1;
    Text label;

    VehicleInfoSet vehicles;

    Button useButton;
    Button buyButton;
    Button backButton;
    Button nextButton;
    Button prevButton;

    GameObject buyButtonObj;
    GameObject useButtonObj;

    Text priceText;
    GameObject transactionStatus;
    Text transactionStatusText;

    /// <summary>
    /// Store price strings, parallel to vehicles.data. An entry stays null until the store returns
    /// that product, and a null price hides the Buy button.
    /// </summary>
    string[] prices;

    void Awake()
    {
        label = transform.Find("Label").GetComponent<Text>();

        backButton = transform.Find("Back").GetComponent<Button>();
        backButton.onClick.AddListener(OnBackClicked);

        nextButton = transform.Find("Next").GetComponent<Button>();
        nextButton.onClick.AddListener(delegate
        {
            AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
            // Wraps forward; for example, with four vehicles index 3 goes to 0.
            selection = (selection + 1) % vehicles.data.Length;
            UpdateState();
        });

        prevButton = transform.Find("Previous").GetComponent<Button>();
        prevButton.onClick.AddListener(delegate
        {
            AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
            // Wraps backward, so 0 (or the initial -1) goes to the last index, for example 3 of
            // four.
            selection = (selection <= 0) ? vehicles.data.Length - 1 : selection - 1;
            UpdateState();
        });

        useButtonObj = transform.Find("Use").gameObject;
        useButton = useButtonObj.GetComponent<Button>();
        useButton.onClick.AddListener(OnUseClicked);

        buyButtonObj = transform.Find("Buy").gameObject;
        buyButton = buyButtonObj.GetComponent<Button>();
        buyButton.onClick.AddListener(OnBuyClicked);

        priceText = buyButtonObj.transform.GetChild(0).GetComponent<Text>();

        Transform status = transform.Find("TransactionStatus");
        transactionStatus = status.gameObject;
        transactionStatusText = status.GetChild(0).GetComponent<Text>();
    }

    void Start()
    {
        Fader.instance.FadeIn(0.15f);
    }

    void OnEnable()
    {
        // Added here and removed in OnDisable, so a disabled screen gets no payment callbacks.
        Global.TransactionUpdateEvent += OnTransactionUpdate;

        vehicles = VehicleInfoSet.instance;
        selection = GameData.GetVehicle();

        int count = vehicles.data.Length;
        prices = new string[count];
        EnableInteraction(false);

        // get list of products ids
        string[] ids = new string[count];
        for(int i = 0; i < count; ++i)
        {
            ids[i] = vehicles.data[i].id;
        }

        // request product prices from the store
        Global.GetStoreProducts(ids, (products) =>
        {
            for(int i = 0; i < count; ++i)
            {
                string key = vehicles.data[i].id;
                if (products.ContainsKey(key))
                    prices[i] = products[key].price;
            }

            // update name and button state
            UpdateState();
            EnableInteraction(true);
        });

        // update name and button state
        UpdateState();
        // Interaction is enabled at once, so the screen is usable while prices are pending; Buy
        // stays hidden for vehicles without a price.
        EnableInteraction(true);

        // hide purchase note if player has already purchased a vehicle before
        if(GameData.HasInAppPurchasedAnyVehicle())
            transform.Find("PurchaseNote").gameObject.SetActive(false);
    }

    void OnDisable()
    {
        Global.TransactionUpdateEvent -= OnTransactionUpdate;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnBackClicked();
        }
    }

    void EnableInteraction(bool enable)
    {
        backButton.interactable = enable;
        useButton.interactable = enable;
        buyButton.interactable = enable;
        nextButton.interactable = enable;
        prevButton.interactable = enable;
    }

    void OnBackClicked()
    {
        AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Button_Back);
        ReturnToMain();
    }

    void OnUseClicked()
    {
        AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);

        // if vehicle has not been unlocked, dont do anything
        if (!GameData.GetVehicleAvailable(selection))
            return;

        // if nothing has changed, just go back
        if(selection != GameData.GetVehicle())
        {
            GameData.CancelTrial();
            GameData.SetVehicle(selection);
            GameData.Save();
            Analytics.VehicleSelected(selection);
        }

        ReturnToMain();
    }

    void ReturnToMain()
    {
        // stop clicks while we wait for the FadeOut to finish
        EnableInteraction(false);

        // go back to main scene
        Fader.instance.FadeOut(0.15f, () => { SceneManager.LoadScene(1); });
    }

    void OnBuyClicked()
    {
        // Buy does nothing for an unlocked vehicle; UpdateState shows Use for those instead.
        if (GameData.GetVehicleAvailable(selection))
            return;

        AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
        StartTransaction(vehicles.data[selection].id);
    }

    // update display with new state
    void UpdateState()
    {
        // we only have the car demo on the shop
        if (CarSelection.instance)
            CarSelection.instance.SetCar(selection);

        // show the vehicle name
        label.text = vehicles.data[selection].label;

        bool vehicleAvailable = GameData.GetVehicleAvailable(selection);
        // Only a vehicle that is locked and has a known price gets a Buy button below.
        bool priceAvailable = (prices != null && prices[selection] != null);

        // show buy or use button
        buyButtonObj.SetActive(!vehicleAvailable && priceAvailable);
        useButtonObj.SetActive(vehicleAvailable);

        // set price text for buy button
        priceText.text = (priceAvailable) ? prices[selection] : String.Empty;

        // hide transaction status
        transactionStatus.SetActive(false);

        string productID = vehicles.data[selection].id;

        // if transaction hasnt been made, check if transaction is deferred
        if (!vehicleAvailable && Global.IsTransactionDeferred(productID))
        {
            transactionStatusText.text = "Transaction Deferred";
            transactionStatus.SetActive(true);
            buyButtonObj.SetActive(false);
        }
    }

    void StartTransaction(string product)
    {
        // Buttons stay disabled until OnTransactionUpdate gets a state other than Purchasing for
        // this vehicle, which keeps the selection fixed during the payment.
        EnableInteraction(false);
        Global.RequestProductPayment(product);
    }

    void OnTransactionUpdate(string productIdentifier, Global.SKPaymentTransactionState state)
    {
        // transactions can be sent by any other product, ignore these
        string expectedKey = vehicles.data[selection].id;
        // Matching against the shown vehicle relies on the selection staying fixed during the
        // payment. Updates for other products are ignored.
        if (productIdentifier != expectedKey)
            return;

        // Purchasing keeps interaction disabled and only shows progress. Every other state
        // re-enables the buttons and redraws before its own status is shown.
        if (state == Global.SKPaymentTransactionState.Purchasing)
        {
            transactionStatus.SetActive(true);
            transactionStatusText.text = "Purchasing...";
            return;
        }

        // if transacion has completed, update screen
        EnableInteraction(true);
        // UpdateState hides the status line, so the Purchased and Failed notes have to be set
        // after this call.
        UpdateState();

        // show status
        if (state == Global.SKPaymentTransactionState.Deferred)
        {
            // not necessary, already handled by UpdateState()
            return;
        }
        else if (state == Global.SKPaymentTransactionState.Purchased)
        {
            transactionStatus.SetActive(true);
            transactionStatusText.text = "Purchase Successful";
            transform.Find("PurchaseNote").gameObject.SetActive(false);
        }
        else if (state == Global.SKPaymentTransactionState.Failed)
        {
            transactionStatus.SetActive(true);
            transactionStatusText.text = "Purchase Failed";
        }
        else if (state == Global.SKPaymentTransactionState.Canceled)
        {
            // not necessary, no need to show a status
            return;
        }
    }
}
