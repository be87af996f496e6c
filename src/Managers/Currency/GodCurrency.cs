/*
 * Keeps the player's influence total as a single scene-wide instance, clamped to the configured
 * range and saved through protobuf. SetCurrency is the main path for a change: it clamps the
 * value, raises OnInfluenceChanged with the old and new totals, refreshes the counter text, posts
 * a bulletin when the total grew, and shows a signed notification. IncreaseCurrency and
 * SpendCurrency both route through SetCurrency. PeriodUpdate adds the map-based reward on every
 * periodsPerReward-th period and then applies the base gain, which writes the field directly and
 * so skips the event, bulletin and notification.
 */
using System;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using ProtoBuf;
using Random = UnityEngine.Random;

[ProtoContract(AsReferenceDefault = true)]
public class GodCurrency : GameTimeSystem, IPeriodUpdate
{
    public static GodCurrency instance
    {
        get;
        private set;
    }

    [SerializeField]
    private Map map;

    [Header("UI:")]
    [SerializeField]
    private Text currentInfluenceText;
    [SerializeField]
    private BulletinBoard bulletinBoard;

    /// <summary>
    /// Starting at -1 means the first SetCurrency with any value from zero up counts as a change,
    /// and the Mathf.Max in SetCurrency treats -1 as zero when working out the gain.
    /// </summary>
    [ProtoMember(1)]
    private int currentInfluence = -1;
    public int CurrentInfluence
    {
        get { return currentInfluence; }
    }
    public event Action<int, int> OnInfluenceChanged = (a, b) => { };

    [Header("Debug:")]
    public bool currencyBypassOn = false;

    public const string CurrencyNameKey = "GOD_CURRENCY_NAME";

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        instance = null;
    }

    public void Initialize()
    {
        SetCurrency(Values.influenceValues.startAmount);
    }

    [ProtoAfterDeserialization]
    private void OnDeserialized()
    {
        // Resetting to -1 makes SetCurrency see the loaded value as a change, so listeners and the
        // text are refreshed. The board is detached meanwhile so loading posts no gain message;
        // the gain is measured from zero, so the whole loaded total would otherwise be reported.
        // The popup notification still fires.
        int newValue = currentInfluence;
        currentInfluence = -1;
        BulletinBoard savedBoard = bulletinBoard;
        bulletinBoard = null;
        SetCurrency(newValue);
        bulletinBoard = savedBoard;
    }

    public void SetCurrency(int value)
    {
        // Setting the same value, or any value while the bypass is on, changes nothing and
        // notifies no one.
        if(value != currentInfluence && !currencyBypassOn)
        {
            int oldValue = currentInfluence;
            currentInfluence = Values.ClampInfluence(value);
            OnInfluenceChanged(oldValue, currentInfluence);

            // The gain is measured after clamping: old 10 and new 15 give 5; old -1 (unset) and
            // new 3 give 3; with a cap of 100, old 98 plus 5 clamps to 100 and gives 2.
            int reward = currentInfluence - Mathf.Max(oldValue, 0);
            bool isReward = reward > 0;

            if(currentInfluenceText != null)
            {
                currentInfluenceText.text = currencyBypassOn ? "Bypassed" : string.Format("{0}/{1}", currentInfluence.ToString(), Values.influenceValues.maxAmount);
            }

            if(isReward && bulletinBoard != null)
            {
                bulletinBoard.AddMessage(
                    new BulletinMessage(
                        BulletinMessage.MessageCategory.Commandment,
                        KeyString.FromParams(KeyString.Key("BULLETIN_MSG_GODCURRENCYGAIN_TITLE")),
                        KeyString.FromParams(KeyString.Text(reward.ToString()), KeyString.Key("BULLETIN_MSG_GODCURRENCYGAIN_TEXT")),
                        bulletinBoard.influenceSprite,
                        bulletinBoard.influenceSpriteSize,
                        null,
                        GlobalSFXStore.StoreUI.notificationPositive));
            }

            // A negative change carries its own minus sign, so only zero or positive changes get a
            // "+" prefix (for example "+0" or "-3").
            string notificationTextValue = string.Format("{0}{1} {2}", reward >= 0 ? "+" : string.Empty, reward, LocalizationUtility.GetTextValue(CurrencyNameKey));
            GodCurrencyNotification.Notify(notificationTextValue);
        }
    }

    public void IncreaseCurrency(int value)
    {
        SetCurrency(currentInfluence + value);
    }

    public void SpendCurrency(int amount)
    {
        IncreaseCurrency(-amount);
    }

    public bool HasCurrency(int value)
    {
        // While the bypass is on, every amount counts as affordable.
        return currentInfluence >= value || currencyBypassOn;
    }

    //game travel
    public void PeriodUpdate()
    {
        // With periodsPerReward 4, the map reward is added on periods 0, 4, 8 and so on; the base
        // gain below applies on every period.
        if(gameTime.totalPeriods % Values.influenceValues.periodsPerReward == 0)
        {
            SetCurrency(currentInfluence + Values.TotalInfluenceReward(map));
        }

        BaseIncrease();
    }
    private void BaseIncrease()
    {
        // This assigns the field directly instead of calling SetCurrency, so OnInfluenceChanged,
        // the bulletin and the notification are not triggered by the base gain.
        currentInfluence = Values.ClampInfluence(currentInfluence + Values.influenceValues.baseAmount);
        currentInfluenceText.text = currencyBypassOn ? "Bypassed" : string.Format("{0}/{1}", currentInfluence.ToString(), Values.influenceValues.maxAmount);
    }

}
