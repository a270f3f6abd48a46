/*
 * Runs the in-app store panel. It registers the cash products with Unity IAP, starts purchases and
 * grants an item only after the server accepts its receipt; it also sells fever samplers for
 * garnets. OnEnable starts store initialization, and the controller and extension provider are
 * static, so they are kept once set. Purchase calls InitiatePurchase, and Unity IAP answers with
 * ProcessPurchase or OnPurchaseFailed. ProcessPurchase hands off to CheckPurchasing, which
 * confirms the transaction in the server's reply callback. loadingView covers each outstanding
 * request and is mostly hidden after the user dismisses an alert.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using System.Collections;

public class StorePanel : MainViewSubPanel, IStoreListener
{
    [SerializeField] private Fatirus fatirus;
    [SerializeField] private CanvasGroup root;
    [SerializeField] private RectTransform body;
    [SerializeField] private Button restoreButton;
    [SerializeField] private Text ownGarnet;
    [SerializeField] private GameObject loadingView;

    [SerializeField] private GameObject removeAdsElement;
    [SerializeField] private Text autoFeverTitle;
    [SerializeField] private Text autoFeverDescription;
    [SerializeField] private Button autoFeverButton;

    [SerializeField] private Text removeAdsCost;
    [SerializeField] private Text autoFeverCost;
    [SerializeField] private Text machineTapCost;
    [SerializeField] private Text heavyMachineTapCost;
    [SerializeField] private Text garnet1Cost;
    [SerializeField] private Text garnet2Cost;
    [SerializeField] private Text garnet3Cost;
    [SerializeField] private Text garnet4Cost;

    /// <summary>
    /// Static so a successful initialization carries over to later panel instances; isInitialized
    /// requires both to be set.
    /// </summary>
    private static IStoreController storeController;
    private static IExtensionProvider extensionProvider;

    /// <summary>
    /// Supplied by Open and invoked by Close after the panel is hidden.
    /// </summary>
    private UnityAction OnClosed;

    private bool isOpened;
    private float transitionSpeed = 0.3f;

    private bool isInitialized { get { return storeController != null && extensionProvider != null; } }

    private void Awake()
    {
        // Hidden at start; the initialization callbacks change only its interactable flag, not its
        // visibility.
        restoreButton.gameObject.SetActive(false);

        // Price labels are fixed text, set once here rather than read from the store.
        removeAdsCost.text = "3300";
        autoFeverCost.text = "2200";
        machineTapCost.text = "3300";
        heavyMachineTapCost.text = "5500";
        garnet1Cost.text = "3300";
        garnet2Cost.text = "11000";
        garnet3Cost.text = "33000";
        garnet4Cost.text = "55000";
    }

    private void OnEnable()
    {
        loadingView.SetActive(false);
        // Called on every enable; it returns at once after the first success, so later openings do
        // not register the products again.
        InitializePurchasing();
        fatirus.OnGarnetChanged += UpdateGarnet;
    }

    private void OnDisable()
    {
        fatirus.OnGarnetChanged -= UpdateGarnet;
    }

    private void Update()
    {
        // Back 버튼
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            Close();
        }
    }

    /// <summary>
    /// 패널을 엽니다.
    /// </summary>
    public void Open(UnityAction OnClosed)
    {
        if (isOpened)
        {
            Debug.LogError("This panel is already opened.");
            return;
        }

        isOpened = true;

        gameObject.SetActive(true);
        root.alpha = 0;
        body.anchoredPosition = new Vector2(0, -body.rect.height);
        this.OnClosed = OnClosed;

        ownGarnet.text = fatirus.ownGarnet.ToString();

        // The remove-ads entry is offered only while it has not been bought.
        removeAdsElement.SetActive(!fatirus.removeAdsPurchased);
        autoFeverTitle.text = string.Format("자동 피버 <size=20>(<color=#47FFCAFF>{0}/5회 구매</color>)</size>", fatirus.autoFeverPurchaseCount);
        autoFeverDescription.text = string.Format("피버가 <color=#47FFCAFF>{0:F0}%</color>로 광고 없이 즉시 발동\n(광고 제거 구매 시 <color=#47FFCAFF>존맛!!</color> 추가 발동)", fatirus.autoFeverRatio * 100);
        // Auto fever can be bought up to 5 times; at a count of 5 the button is disabled, and the
        // title shows progress such as 3/5.
        autoFeverButton.interactable = fatirus.autoFeverPurchaseCount < 5;

        // 패널 열림 효과음 재생
        SoundManager.instance.PlayEffect(SfxType.Popup);

        BackbuttonManager.instance.Register(gameObject);

        StartCoroutine(AnimateOpen());
    }

    /// <summary>
    /// 패널을 닫습니다.
    /// </summary>
    public void Close()
    {
        if (!isOpened)
        {
            Debug.LogWarning("This panel is already closed.");
            return;
        }

        root.alpha = 0;
        body.anchoredPosition = new Vector2(0, -body.rect.height);
        gameObject.SetActive(false);

        isOpened = false;

        // Invokes the callback passed to the most recent Open.
        OnClosed();

        BackbuttonManager.instance.Deregister(gameObject);
    }

    private IEnumerator AnimateOpen()
    {
        float updateTime = 0;
        while (true)
        {
            // Progress reaches 1 after about 0.3 s of frame time, and clamping lands the final
            // frame exactly on full alpha and y = 0.
            updateTime = Mathf.Clamp01(updateTime + Time.deltaTime / transitionSpeed);
            root.alpha = Mathf.Lerp(0, 1, updateTime);
            body.anchoredPosition = new Vector2(0, VirusMaker.Spring(-body.rect.height, 0, updateTime));
            if (updateTime >= 1)
            {
                yield break;
            }
            yield return null;
        }
    }

    private void InitializePurchasing()
    {
        // Returns when both static references are set, leaving loadingView hidden as OnEnable left
        // it.
        if (isInitialized)
        {
            return;
        }

        // The loading view covers the panel until OnInitialized runs or the user dismisses the
        // failure alert.
        loadingView.SetActive(true);
        restoreButton.interactable = false;

        // Product ids are lowercased enum names, so Garnet1 becomes garnet1; Purchase builds ids
        // the same way and ProcessPurchase parses them back ignoring case, so the three must stay
        // in step.
        var module = StandardPurchasingModule.Instance();
        var builder = ConfigurationBuilder.Instance(module);

        // 인앱 상품을 등록
        builder.AddProduct(StoreProductType.RemoveAds.ToString().ToLower(), ProductType.NonConsumable);
        // Everything except remove-ads is registered as consumable and can be bought repeatedly.
        builder.AddProduct(StoreProductType.AutoFever.ToString().ToLower(), ProductType.Consumable);
        builder.AddProduct(StoreProductType.MachineTap.ToString().ToLower(), ProductType.Consumable);
        builder.AddProduct(StoreProductType.HeavyMachineTap.ToString().ToLower(), ProductType.Consumable);

        builder.AddProduct(StoreProductType.Garnet1.ToString().ToLower(), ProductType.Consumable);
        builder.AddProduct(StoreProductType.Garnet2.ToString().ToLower(), ProductType.Consumable);
        builder.AddProduct(StoreProductType.Garnet3.ToString().ToLower(), ProductType.Consumable);
        builder.AddProduct(StoreProductType.Garnet4.ToString().ToLower(), ProductType.Consumable);

        // 스토어 초기화
        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Unity IAP success callback: stores the controller and extensions in the static fields and
    /// lifts the loading view.
    /// </summary>
    public void OnInitialized(IStoreController sc, IExtensionProvider ep)
    {
        storeController = sc;
        extensionProvider = ep;

        loadingView.SetActive(false);
        restoreButton.interactable = true;
    }

    /// <summary>
    /// On failure the static fields stay null, so the next OnEnable tries again; the loading view
    /// clears only when the user confirms the alert.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason reason)
    {
        AlertManager.instance.Popup(
            title: "스토어 연결 실패",
            message: "잠시 후 다시 시도해 주세요.\n오류 코드: " + reason,
            OnYes: () =>
            {
                loadingView.SetActive(false);
                restoreButton.interactable = true;
            }
        );
    }

    public void Purchase(int typeIndex)
    {
        // Indexes outside the enum's member count are ignored, and no loading view is shown.
        if (typeIndex < 0 || typeIndex >= Enum.GetNames(typeof(StoreProductType)).Length)
        {
            return;
        }
        // Stays shown after InitiatePurchase and is hidden later by CheckPurchasing,
        // ProcessPurchase's alert or OnPurchaseFailed.
        loadingView.SetActive(true);

        string productId = ((StoreProductType)typeIndex).ToString().ToLower();

        try
        {
            if (isInitialized)
            {
                var product = storeController.products.WithID(productId);
                // A product missing from the fetched catalog or marked unavailable produces an
                // alert instead of a purchase.
                if (product != null && product.availableToPurchase)
                {
                    storeController.InitiatePurchase(product);
                }
                else
                {
                    AlertManager.instance.Popup(
                        title: "상품 정보 없음",
                        message: "해당 상품은 현재 구매하실 수 없습니다. 잠시 후 다시 시도해 주세요.",
                        OnYes: () =>
                        {
                            loadingView.SetActive(false);
                        }
                    );
                }
            }
            else
            {
                AlertManager.instance.Popup(
                    title: "스토어 연결 실패",
                    message: "스토어가 초기화되지 않았습니다.",
                    OnYes: () =>
                    {
                        loadingView.SetActive(false);
                    }
                );
            }
        }
        catch (Exception e)
        {
            // Any exception thrown while starting the purchase is shown in the alert, and loading
            // ends when the user confirms it.
            AlertManager.instance.Popup(
                title: "구매 오류",
                message: "구매 중 오류 발생: " + e,
                OnYes: () =>
                {
                        loadingView.SetActive(false);
                }
            );
        }
    }

    public void RestorePurchase()
    {
        loadingView.SetActive(true);

        // 초기화되지 않았을 경우 중단
        if (!isInitialized)
        {
            AlertManager.instance.Popup(
                title: "스토어 연결 실패",
                message: "스토어가 초기화되지 않았습니다.",
                OnYes: () =>
                {
                    loadingView.SetActive(false);
                }
            );
            return;
        }

        // Restoring goes through the Apple extension on iPhone and macOS players only; other
        // platforms get an unsupported-OS alert.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            var apple = extensionProvider.GetExtension<IAppleExtensions>();
            // The callback shows the same completion alert whatever result it receives; restored
            // products arrive through ProcessPurchase.
            apple.RestoreTransactions((result) =>
            {
                Debug.Log("RestorePurchase: " + result + ". If no further messages, no purchases available to restore.");
                AlertManager.instance.Popup(
                    title: "복구 완료",
                    message: "복구되지 않은 결제가 복구되었습니다.",
                    OnYes: () =>
                    {
                        loadingView.SetActive(false);
                    }
                );
            });
        }
        else
        {
            AlertManager.instance.Popup(
                title: "복구 불가",
                message: "지원하지 않는 OS입니다.",
                OnYes: () =>
                {
                    loadingView.SetActive(false);
                }
            );
        }
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        try
        {
            // Maps the lowercase product id back to the enum with ignoreCase set; an id that
            // matches no member throws ArgumentException.
            StoreProductType type = (StoreProductType)Enum.Parse(typeof(StoreProductType), args.purchasedProduct.definition.id, true);
            CheckPurchasing(type, args.purchasedProduct);
        }
        catch (ArgumentException e)
        {
            AlertManager.instance.Popup(
                title: "상품 정보 없음",
                message: "해당 상품은 현재 구매하실 수 없습니다.\n\n" + e.Message,
                OnYes: () =>
                {
                    loadingView.SetActive(false);
                }
            );
        }

        // Always Pending; when CheckPurchasing was reached, its server callback confirms the
        // transaction with ConfirmPendingPurchase.
        return PurchaseProcessingResult.Pending;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        AlertManager.instance.Popup(
            title: "구매 실패",
            message: reason.ToString(),
            OnYes: () =>
            {
                loadingView.SetActive(false);
            }
        );
    }

    #region 구매 검증
    private void CheckPurchasing(StoreProductType type, Product product)
    {
        // The receipt string is spliced into the request body as is, so the body is valid JSON
        // only if the receipt already is.
        NetworkManager.instance.Request(Api.PurchaseByCash, "{\"receipt\":" + product.receipt + "}", false, (e, json) =>
        {
            // The transaction is confirmed before the reply is checked, so it is closed with the
            // store whether or not the server accepted it.
            storeController.ConfirmPendingPurchase(product);
            // A server error or an empty reply grants nothing; only the loading view is cleared
            // after the alert.
            if (e != ServerErrorCode.None || string.IsNullOrEmpty(json))
            {
                AlertManager.instance.Popup(
                    title: "구매 실패",
                    message: "구매 검증 오류.. 빠르게 복구하겠습니다.",
                    OnYes: () =>
                    {
                        loadingView.SetActive(false);
                    }
                );
                return;
            }

            switch (type)
            {
                case StoreProductType.RemoveAds:
                    // The alert appears only on the first purchase, and the entry is hidden when
                    // the user confirms it; PurchaseRemoveAds runs either way.
                    if (!fatirus.removeAdsPurchased)
                    {
                        AlertManager.instance.Popup(
                            title: "광고 제거",
                            message: "광고가 제거되었습니다.",
                            OnYes: () =>
                            {
                                removeAdsElement.SetActive(false);
                            }
                        );
                    }
                    fatirus.PurchaseRemoveAds();
                    break;
                case StoreProductType.AutoFever:
                    fatirus.PurchaseAutoFever();
                    // Labels are refreshed after the count rises; with a new count of 3 the title
                    // reads 3/5 and the alert reports 2 remaining.
                    autoFeverTitle.text = string.Format("자동 피버 <size=20>(<color=#47FFCAFF>{0}/5회 구매</color>)</size>", fatirus.autoFeverPurchaseCount);
                    autoFeverDescription.text = string.Format("피버가 <color=#47FFCAFF>{0:F0}%</color>로 광고 없이 즉시 발동\n(광고 제거 구매 시 <color=#47FFCAFF>존맛!!</color> 추가 발동)", fatirus.autoFeverRatio * 100);
                    autoFeverButton.interactable = fatirus.autoFeverPurchaseCount < 5;
                    AlertManager.instance.Popup(
                        title: "자동 피버",
                        message: string.Format("구매가 완료되었습니다.\n남은 구매 가능 횟수: {0}", 5 - fatirus.autoFeverPurchaseCount)
                    );
                    break;
                case StoreProductType.MachineTap:
                    FeverBox.instance.PurchaseFever(FeverType.MachineTap);
                    AlertManager.instance.Popup(
                        title: "머신 탭",
                        message: "구매가 완료되었습니다."
                    );
                    break;
                case StoreProductType.HeavyMachineTap:
                    FeverBox.instance.PurchaseFever(FeverType.HeavyMachineTap);
                    AlertManager.instance.Popup(
                        title: "헤비머신 탭",
                        message: "구매가 완료되었습니다."
                    );
                    break;
                case StoreProductType.Garnet1:
                    // Garnet1 to Garnet4 grant 300, 1100, 3500 and 6000 garnets respectively.
                    fatirus.AddGarnet(300);
                    AlertManager.instance.Popup(
                        title: "가아-넷",
                        message: "구매가 완료되었습니다."
                    );
                    break;
                case StoreProductType.Garnet2:
                    fatirus.AddGarnet(1100);
                    AlertManager.instance.Popup(
                        title: "가아-넷",
                        message: "구매가 완료되었습니다."
                    );
                    break;
                case StoreProductType.Garnet3:
                    fatirus.AddGarnet(3500);
                    AlertManager.instance.Popup(
                        title: "가아-넷",
                        message: "구매가 완료되었습니다."
                    );
                    break;
                case StoreProductType.Garnet4:
                    fatirus.AddGarnet(6000);
                    AlertManager.instance.Popup(
                        title: "가아-넷",
                        message: "구매가 완료되었습니다."
                    );
                    break;
            }

            // Reached only after a successful verification, because the error path returned
            // earlier.
            loadingView.SetActive(false);
        });
    }
    #endregion
    #region 가아-넷 구매
    public void PurchaseByGarnet(int typeIndex)
    {
        // Indexes outside GarnetProductType are ignored.
        if (typeIndex < 0 || typeIndex >= Enum.GetNames(typeof(GarnetProductType)).Length)
        {
            return;
        }

        switch ((GarnetProductType)typeIndex)
        {
            case GarnetProductType.MachineTapSampler:
                // The balance is checked before ConsumeGarnet, so a short balance only shows an
                // alert and nothing is taken.
                if (fatirus.ownGarnet < 50)
                {
                    AlertManager.instance.Popup("가넷 부족", "가넷이 부족하여 구매할 수 없습니다.");
                    return;
                }
                fatirus.ConsumeGarnet(50);
                // The sampler passes 3600 * 24 = 86400 as a second argument, unlike the cash
                // MachineTap purchase, which passes only the type.
                FeverBox.instance.PurchaseFever(FeverType.MachineTap, 3600 * 24);
                AlertManager.instance.Popup(
                    title: "머신 탭",
                    message: "구매가 완료되었습니다."
                );
                break;
            case GarnetProductType.HeavyMachineTapSampler:
                // The heavy sampler costs 100 garnets, twice the regular sampler.
                if (fatirus.ownGarnet < 100)
                {
                    AlertManager.instance.Popup("가넷 부족", "가넷이 부족하여 구매할 수 없습니다.");
                    return;
                }
                fatirus.ConsumeGarnet(100);
                FeverBox.instance.PurchaseFever(FeverType.HeavyMachineTap, 3600 * 24);
                AlertManager.instance.Popup(
                    title: "헤비머신 탭",
                    message: "구매가 완료되었습니다."
                );
                break;
        }
    }
    #endregion

    /// <summary>
    /// Keeps the garnet count current while enabled through OnGarnetChanged; Open also sets it
    /// directly.
    /// </summary>
    private void UpdateGarnet() { ownGarnet.text = fatirus.ownGarnet.ToString(); }
}
