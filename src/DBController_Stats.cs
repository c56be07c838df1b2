/*
 * Shows the character's level, experience and stats, and lets the player spend or refund skill
 * points on four base stats stored in GameSave. OnRight and OnLeft do the spending and refunding.
 * SelectStat, IncreaseStat and DecreaseStat are entry points that set CurrentButton and then reuse
 * those same handlers. After each change UpdateButtons rewrites every label, taking base stats
 * straight from the save and combat figures from FormulaController.
 */
using UnityEngine;

[System.Serializable]
public class StatScreenVariables
{
	public tk2dTextMesh HP;
	public tk2dTextMesh Magika;
	public tk2dTextMesh PlayerTitle;
	
	public tk2dTextMesh Power;
	public tk2dTextMesh Dex;
	public tk2dTextMesh Stamina;
	public tk2dTextMesh Wisdom;
	
	public tk2dTextMesh Kroupas;
	
	public tk2dTextMesh MeleeDamage;
	public tk2dTextMesh MagicDamage;
	public tk2dTextMesh CritChance;
	public tk2dTextMesh MissChance;
}
public class DBController_Stats : DBControllerHandler
{
	
	public tk2dTextMesh Level;
	
	
	public tk2dTextMesh XP;
	public tk2dTextMesh XPNeeded;
	
	public tk2dTextMesh Health;
	public tk2dTextMesh Magika;
	
	public tk2dTextMesh Power;
	public tk2dTextMesh Dex;
	public tk2dTextMesh Stamina;
	public tk2dTextMesh Wisdom;

	public tk2dTextMesh SkillPointsRemaining;
	public StatScreenVariables Stats;
	public tk2dBaseSprite Selector;
	Vector3 SelectorOffset;
	
	/// <summary>
	/// The skill point pool read when the screen initialises, which caps how many points a refund
	/// can return.
	/// </summary>
	int MaxPoints;
	public override void Initialize ()
	{
		// Called before base.Initialize.
		MainCharacter.ItemFill();
		base.Initialize ();
		SelectorOffset=Selector.transform.position-Power.transform.position;
		// Read once, so points spent after Initialize can be refunded but the pool never grows
		// past its value at that moment.
		MaxPoints= GameSave.GetGlobalInt("PlayerSkillPoints",3);//to limit points for low levels.
	}
	
	public override void HandleButtonPress()
	{
		base.HandleButtonPress();
	}
	public override void OnRight (bool OnPress)
	{
		if(OnPress)
		{
			if(!TutorialHandle.VerifyAndStep(DBStepName.IncreaseStat,-1,true))
				return;

			HandleSound(ButtonsToPress[CurrentButton]);
			int SkillPoints= GameSave.GetGlobalInt("PlayerSkillPoints",MaxPoints);
			// With no points left the press only plays the sound and changes nothing.
			if(SkillPoints>0)
			{
				GameSave.SetGlobalInt("PlayerSkillPoints",SkillPoints-1);
				
				// Button indices 0 to 3 map to Power, Dexterity, Stamina and Wisdom, and each stat
				// starts at 1 when nothing is saved.
				if(CurrentButton==0){
					GameSave.SetGlobalInt("PlayerPower",GameSave.GetGlobalInt("PlayerPower",1)+1);
				}
				if(CurrentButton==1){
					GameSave.SetGlobalInt("PlayerDexterity",GameSave.GetGlobalInt("PlayerDexterity",1)+1);
				}
				if(CurrentButton==2){
					GameSave.SetGlobalInt("PlayerStamina",GameSave.GetGlobalInt("PlayerStamina",1)+1);
				}
				if(CurrentButton==3){
					GameSave.SetGlobalInt("PlayerWisdom",GameSave.GetGlobalInt("PlayerWisdom",1)+1);
				}
				UpdateButtons();
				TutorialHandle.SetVignette(this);
				FormulaController.Reset();

			}
		}
		
	}
	
	public void SelectStat(int ButtonValue)
	{
		CurrentButton=ButtonValue;
		UpdateButtons();
	}
	
	/// <summary>
	/// Sets the chosen stat as current, then spends a point through the same path as the right
	/// button, including the tutorial check.
	/// </summary>
	public void IncreaseStat(int ButtonValue)
	{
		
		CurrentButton=ButtonValue;
		OnRight(true);
	}
	public void DecreaseStat(int ButtonValue)
	{
		CurrentButton=ButtonValue;
		OnLeft(true);
	}
	
	public override void OnLeft (bool OnPress)
	{
		if(OnPress)
		{
			if(!TutorialHandle.VerifyAndStep(DBStepName.DecreaseStat,-1,true))
				return;

			HandleSound(ButtonsToPress[CurrentButton]);
			
			int SkillPoints= GameSave.GetGlobalInt("PlayerSkillPoints",MaxPoints);
			
			if(CurrentButton==0)
			{
				int LoweredValue= GameSave.GetGlobalInt("PlayerPower",1)-1;
				
				// A refund needs the stat to stay at 1 or more and the pool to be below MaxPoints.
				// For example, with MaxPoints 3, Power 2 and 2 points left, Power drops to 1 and
				// the pool goes back to 3; a second press fails both tests.
				if(LoweredValue>0&&SkillPoints<MaxPoints)
				{
					GameSave.SetGlobalInt("PlayerPower", LoweredValue);
					GameSave.SetGlobalInt("PlayerSkillPoints",SkillPoints+1);
				}
			}
			else if(CurrentButton==1)
			{
				int LoweredValue= GameSave.GetGlobalInt("PlayerDexterity",1)-1;
				if(LoweredValue>0&&SkillPoints<MaxPoints)
				{
					GameSave.SetGlobalInt("PlayerDexterity", LoweredValue);
					GameSave.SetGlobalInt("PlayerSkillPoints",SkillPoints+1);
				}
			}
			else if(CurrentButton==2)
			{
				int LoweredValue= GameSave.GetGlobalInt("PlayerStamina",1)-1;
				if(LoweredValue>0&&SkillPoints<MaxPoints)
				{
					GameSave.SetGlobalInt("PlayerStamina", LoweredValue);
					GameSave.SetGlobalInt("PlayerSkillPoints",SkillPoints+1);
				}
			}
			else if(CurrentButton==3)
			{
				int LoweredValue= GameSave.GetGlobalInt("PlayerWisdom",1)-1;
				if(LoweredValue>0&&SkillPoints<MaxPoints)
				{
					GameSave.SetGlobalInt("PlayerWisdom", LoweredValue);
					GameSave.SetGlobalInt("PlayerSkillPoints",SkillPoints+1);
				}
			}
			// The labels refresh even when no refund happened.
			UpdateButtons();
			TutorialHandle.SetVignette(this);
			FormulaController.Reset();
		}
	}
	
	public override void UpdateButtons ()
	{
		
		base.UpdateButtons ();
		
		// Assumes CurrentButton indexes ButtonsToPress, since there is no bounds check here.
		Selector.transform.position=ButtonsToPress[CurrentButton].transform.position+SelectorOffset;
		
		
		this.Level.text="Level: "+MainCharacter.CurrentLevel;
		this.Level.Commit();
		XP.text="Current XP: "+MainCharacter.Exp;
		XP.Commit();
		// Shows the remaining experience, for example 150 needed minus 90 held displays 60.
		XPNeeded.text="XP Needed: "+(FormulaController.ExperiencetoLevelUp-MainCharacter.Exp);
		XPNeeded.Commit();
		
		Health.text="HEALTH: "+FormulaController.Health;
		Health.Commit();
		Magika.text="MAGIKA: "+FormulaController.Magika;
		Magika.Commit();
		
		// The left column shows the saved stat points themselves, not the values FormulaController
		// derives from them.
		Power.text="POWER : "+ GameSave.GetGlobalInt("PlayerPower",1);
		Power.Commit();
		Dex.text="SPEED : "+ GameSave.GetGlobalInt("PlayerDexterity",1);
		Dex.Commit();
		Stamina.text="STAMINA : "+ GameSave.GetGlobalInt("PlayerStamina",1);
		Stamina.Commit();
		Wisdom.text="WISDOM : "+ GameSave.GetGlobalInt("PlayerWisdom",1);
		Wisdom.Commit();
		
		
		SkillPointsRemaining.text="SKILL POINTS: "+ GameSave.GetGlobalInt("PlayerSkillPoints",3);
		SkillPointsRemaining.Commit();
		
		// Derived values are rounded up for display, so 12.1 shows as 13.
		Stats.HP.text="Health: "+Mathf.CeilToInt(FormulaController.Health);
		Stats.HP.Commit();
		Stats.Magika.text="Magika: "+Mathf.CeilToInt(FormulaController.Magika);
		Stats.Magika.Commit();
		
		Stats.Power.text="POWER: "+Mathf.CeilToInt(FormulaController.Power);
		Stats.Power.Commit();
		Stats.Dex.text="SPEED: "+Mathf.CeilToInt(FormulaController.Dexterity);
		Stats.Dex.Commit();
		Stats.Stamina.text="STAMINA: "+Mathf.CeilToInt(FormulaController.Stamina);
		Stats.Stamina.Commit();
		Stats.Wisdom.text="WISDOM: "+Mathf.CeilToInt(FormulaController.Wisdom);
		Stats.Wisdom.Commit();

		Stats.MeleeDamage.text="Melee: "+FormulaController.WeaponDamageMax;
		Stats.MeleeDamage.Commit();
		
		// Shown magic damage is FormulaController's MagicDamage with Wisdom added on top.
		Stats.MagicDamage.text="Magic: "+(FormulaController.MagicDamage+FormulaController.Wisdom);
		Stats.MagicDamage.Commit();
		
		Stats.CritChance.text="Crit Chance: %"+FormulaController.CriticalHitChance;
		Stats.CritChance.Commit();
		
		Stats.MissChance.text="Miss Chance: %"+FormulaController.DodgeChance;
		Stats.MissChance.Commit();
		
		Stats.Kroupas.text=""+MainCharacter.CurrentGold;
		Stats.Kroupas.Commit();
		
		Stats.PlayerTitle.text=MainCharacter.PlayerTitle;
		Stats.PlayerTitle.Commit();
	}
}
