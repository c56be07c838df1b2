/*
 * Death dialog offering a paid revive or a return to the map. When DBGlobal.IsUnlocked, Load shows
 * a cost equal to ReviveGoldPercent of current gold, rounded up; otherwise it hides the buy
 * button. Load runs again whenever the dialog becomes visible. Returning to the map undoes the
 * quest's gold and experience gains and then loads the loading scene.
 */
using UnityEngine;

public class DBController_DeathConfirm : DBControllerHandler
{
    public tk2dTextMesh Description;
    public HotSpot BuyButton;
    ShowHide ShowHider;
    public float ReviveGoldPercent = 0.4f;
    int Cost;

    public override void Initialize()
    {
        base.Initialize();

        ShowHider = GetComponent<ShowHide>();

        Load();
    }

    public void Load()
    {
        if (DBGlobal.IsUnlocked)
        {
            // Example: 101 gold at 0.4 gives 40.4, which rounds up to 41.
            Cost = Mathf.CeilToInt(MainCharacter.CurrentGold * ReviveGoldPercent);

            Description.text = "To revive here will\nCost: " + Cost + "\nCurrent Kroupas: " + MainCharacter.CurrentGold;
            Description.Commit();
        }
        else
        {
            BuyButton.gameObject.SetActive(false);
        }
    }

    public override void HandleButtonPress()
    {
        if (DBGlobal.IsUnlocked && ButtonDown(OuyaSDK.KeyEnum.BUTTON_A))
            BuyRestart();
        else if (ButtonDown(OuyaSDK.KeyEnum.BUTTON_O))
            BackToMap();
    }

    public void BuyRestart()
    {
        MainCharacter.CurrentGold -= Cost;
        // The cost also comes off the quest's gold tally, so a later BackToMap removes only what
        // remains of it.
        QuestLoader.instance.GoldGained -= Cost;

        MainCharacter.instance.Revive();
        ShowHider.Hide();
    }

    public void BackToMap()
    {
        ShowHider.Hide();
        MainCharacter.CurrentGold -= QuestLoader.instance.GoldGained;
        QuestLoader.instance.GoldGained = 0;

        MainCharacter.Exp -= QuestLoader.instance.EXPGained;
        QuestLoader.instance.EXPGained = 0;

        QuestLoader.CurrentQuest.IncreaseRound();

        QuestLoader.instance.LoadScene(QuestLoader.LoadingScene, true);
    }

    public override void ChangeVisibility(bool Visibility)
    {
        base.ChangeVisibility(Visibility);
        if (Visibility)
            Load();
    }
}
