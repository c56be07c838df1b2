/*
 * Fills the quest-completion screen with gold, experience, the quest ending text and a bonus, then
 * returns to the map on a button press. Load grants bonus gold, and sometimes a weapon, only on
 * its first call for a quest and stores the results under per-quest global save keys. Later calls
 * read those keys back and show them again without granting anything. BackToMap fades the music,
 * shows the loading screen, waits, and then completes the quest.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DBController_WinConfirm : DBControllerHandler {

	public tk2dTextMesh Title;
	public tk2dTextMesh Description;
	public tk2dTextMesh BonusItems;
	public tk2dTextMesh Gold;
	public tk2dTextMesh Experience;

	private ShowHide ShowHider;

	/// <summary>
	/// Must run before Load, which calls Show on the ShowHide cached here.
	/// </summary>
	public override void Initialize() {
		base.Initialize();
		ShowHider = GetComponent<ShowHide>();
	}

	public void Load() {
		ShowHider.Show();

		// Totals are rounded up, so 12.1 gold shows as 13.
		int goldGained = Mathf.CeilToInt(QuestLoader.instance.GoldGained);
		int experienceGained = Mathf.CeilToInt(QuestLoader.instance.EXPGained);

		string bonus_Items = string.Empty;

		# region Bonus Weapon Stuff
		// The per-quest loaded flag means the bonus is only granted once, and a repeat call only
		// displays the saved values.
		if (GameSave.GetGlobalBool("QuestBonusesLoaded" + QuestLoader.CurrentQuestID, false)) {
			int QuestBonus = GameSave.GetGlobalInt("QuestBonusGold" + QuestLoader.CurrentQuestID, 0);
			int QuestWeaponBonus = GameSave.GetGlobalInt("QuestBonusWeapon" + QuestLoader.CurrentQuestID, 0);
			if (QuestBonus > 0) {
				bonus_Items = bonus_Items + "Found an additional bonus of " + QuestBonus.ToString() + "!";
			}
			if (QuestWeaponBonus > 0) {
				bonus_Items += (bonus_Items == string.Empty ? string.Empty : "\n") + "Found an additional Weapon: " + new WeaponItem(QuestWeaponBonus, -1).Name + "!";
			}
		} else {
			// A tenth of the gold distribution value, then randomised. For a value of 100 this
			// gives 10, and the integer Random.Range(10, 50) excludes 50, so the bonus is 10 to
			// 49. A base of 0 yields 0.
			int AddBonus = Mathf.FloorToInt(FormulaController.GetDistributionData("Gold") * 0.1f);
			AddBonus = Random.Range(AddBonus, AddBonus * 5);
			MainCharacter.CurrentGold += AddBonus;

			bonus_Items = bonus_Items + "Found an additional bonus of " + AddBonus.ToString() + " Kroupas!";
			GameSave.SetGlobalInt("QuestBonusGold" + QuestLoader.CurrentQuestID, AddBonus);

			// There is about a 15% chance of a new weapon, and its ID is appended to the saved
			// inventory list.
			if (Random.Range(0f, 1f) < 0.15f)
            {
				WeaponItem WeaponBonus = new WeaponItem(-1, -1);
                List<int> InventoryList = new List<int>(GameSave.GetGlobalIntArray("PlayerInventoryList", new int[0]));
                InventoryList.Add(WeaponBonus.ID);
                GameSave.SetGlobalIntArray("PlayerInventoryList", InventoryList.ToArray());
                bonus_Items += (bonus_Items == string.Empty ? string.Empty : "\n") + "Found an additional Weapon: " + WeaponBonus.Name + "!";
				GameSave.SetGlobalInt("QuestBonusWeapon" + QuestLoader.CurrentQuestID, WeaponBonus.ID);
			}
			GameSave.SetGlobalBool("QuestBonusesLoaded" + QuestLoader.CurrentQuestID.ToString(), true);
		}
		#endregion

		BonusItems.text = bonus_Items;
		BonusItems.Commit();

		Gold.text = goldGained.ToString() + " Total Kroupas Gained in Quest";
		Gold.Commit();

		Experience.text = experienceGained.ToString() + " Experience Total Gained in Quest";
		Experience.Commit();

		Description.text = QuestLoader.CurrentQuest.QuestEnding;
		Description.Commit();

		// Empty clutter and enemy ID lists each unlock their own achievement.
		if (QuestLoader.instance.ClutterIDs.Count == 0) {
			AchievementScript.AddAchievement("its_0025_breakallbarrels");
		}
		if (QuestLoader.instance.EnemyIDs.Count == 0) {
			AchievementScript.AddAchievement("its_0003_allenemies");
		}
	}

	/// <summary>
	/// Either the O or the A button leaves the screen.
	/// </summary>
	public override void HandleButtonPress() {
		if (ButtonDown(OuyaSDK.KeyEnum.BUTTON_O)) {
			BackToMap();
		} else if (ButtonDown(OuyaSDK.KeyEnum.BUTTON_A)) {
			BackToMap();
		}
	}

	public void BackToMap() {
		StartCoroutine(BackToMapRoutine());
	}
	public IEnumerator BackToMapRoutine() {
		GlobalAudioListener.FadeOut(0.0f, new AudioChannels[] { AudioChannels.Music });
		DBGlobal.LoadingScreen.Show();
		// The loading screen is shown for 0.4 seconds before audio is cleared and the quest is
		// completed.
		yield return new WaitForSeconds(0.4f);
		GlobalAudioListener.Clear();
		QuestLoader.instance.CompleteCurrentQuest();
	}
}
