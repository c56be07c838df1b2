/*
 * Shared enumerations, delegates and interfaces for the rest of the program: item, hidden-object,
 * action, state and filter IDs; combat bonuses and status effects; dungeon piece contracts; and
 * UI, audio, platform and loading settings. Enums with explicit values tie each name to a fixed
 * number. Enums without them number members from 0 in declaration order, so reordering members
 * changes their values. UnityEngine is needed for GameObject, which the light delegate and the
 * show-hide interface use.
 */
using UnityEngine;

/// <summary>
/// No values are given, so Null is 0 and is also what default(DBStepName) returns, and
/// ChangeFilterTo is 6.
/// </summary>
public enum DBStepName{
	Null,
	SelectBuyItem,
	SelectEquipItem,
	IncreaseStat,
	DecreaseStat,
	GoToQuest,
	ChangeFilterTo
}

/// <summary>
/// Values are fixed numbers with gaps, so new items need unused numbers and existing ones must not
/// be renumbered.
/// </summary>
public enum Inventory_Items_t
{
	/// <summary>
	/// NONE is 0, so an Inventory_Items_t field that is never assigned reads as NONE.
	/// </summary>
	NONE						= 0,
	Butterfly_net				= 18,
	Fireflies					= 19,
	Awning_crank				= 20,
	Small_key					= 22,
	Keyhole						= 23,
	Valve						= 24,
	Star_shaped_lever			= 25,
	Machine_wheel				= 26,
	Pipe						= 27,
	Small_battery				= 28,
	Cabinet_base				= 29,
	Workshop_key				= 30,
	Planetarium_key				= 31,
	hourglass					= 32,
	Luxury_floor_button_left	= 33,
    Luxury_floor_button_right	= 34,
    Nature_floor_button_right	= 35,
    Nature_floor_button_left	= 36,
    Vinyl_record				= 37,
    Surface_floor_button_left	= 38,
    Surface_floor_button_right	= 39,
    Door_handle					= 40,
    Battery						= 41,
	Firefly_head				= 42,
	/// <summary>
	/// The numbering jumps from 42 straight to 107, so no member in this enum uses 43 to 106.
	/// </summary>
	Firefly_body				= 107,
	Firefly_legs_left			= 108,
	Firefly_legs_right			= 109,
	Firefly_light_bulb			= 118,
	Small_wings					= 119,
	Red_sphere					= 121,
	Track_part_top				= 122,
	Track_part_mid				= 123,
	Track_part_bottom			= 124,
	MagnaVault_button			= 125,
	Bird_book_01				= 126,
	Bird_book_02				= 127,
	Bird_book_03				= 128,
	Bird_book_04				= 129,
	Bird_book_05				= 130,
	Bird_book_06				= 131,
	Bird_book_07				= 132,
	Bird_book_08				= 133,
	Bird_book_09				= 134,
	Bird_book_10				= 135,
	Gold_nuggets				= 136,
	Gold_sheet					= 137,
	Shovel_with_embers			= 138,
	Coal_shovel					= 139,
	Patch						= 145,
	Collection_kit				= 147,
	Beakers						= 148,
	Blue_flowers				= 150,
	Red_berries					= 151,
	Yellow_fruit				= 152,
	Nutrient_chemical			= 153,
	Book_box_key				= 157,
	Robot_shears				= 160,
	Spring						= 164,
	Hammer						= 167,
	Study_key					= 168,
	Screwdriver					= 169,
	Wardrobe_key				= 170,
	Right_weights				= 171,
	Left_weights				= 172,
	Pliers						= 173,
	Painting_scrap				= 174,
	Theater_doll_gwen			= 175,
	Crowbar						= 176,
	Blowtorch					= 178,
	Antique_screwdriver			= 179,
	Zoo_key						= 181,
	Rail_tracks					= 182,
	Hexagonal_key				= 184,
	Vine						= 185,
	Bent_sun_dome_lid			= 187,
	Sun_dome_lid				= 188,
	Armadillo_tail				= 189,
	Monkey_arm					= 190,
	Iguana_neckpiece			= 191,
	Eagle_talons				= 192,
	Lock_ring					= 195,
	Rubber_gloves				= 196,
	Theater_buttons				= 197,
	Theater_doll_cogglethorpe	= 198,
	Colored_spheres				= 199,
	Pneumatic_tube_key			= 200,
	Tar_bucket					= 201,

	/// <summary>
	/// Items prefixed CE form their own block from 202 up; the next item after the last one uses
	/// 227.
	/// </summary>
	CE_Gallery_key				= 202,
	CE_Painting_set				= 203,
	CE_Purple_fabric			= 204,
	CE_Gallery_drape			= 205,
	CE_Dining_room_drape		= 206,
	CE_Study_drape				= 207,
	CE_Cabinet_key				= 208,
	CE_Rag						= 209,
	CE_Dissolving_agent			= 210,
	CE_Cleaning_spray			= 211,
	CE_Shears					= 212,
	CE_Armadillo_gear			= 213,
	CE_Iguana_gear				= 214,
	CE_Monkey_gear				= 215,
	CE_Eagle_gear				= 216,
	CE_Wardrobe_control			= 217,
	CE_Trunk					= 218,
	CE_Filled_Trunk				= 219,
	CE_Gallery_statue_head		= 220,
	CE_Control_medallion		= 221,
	CE_Tangram_tiles			= 222,
	CE_Firefly_medallion		= 223,
	CE_Tea_ingredients			= 224,
    CE_FinishedPainting         = 225,
    Vandergraff_generator       = 226
}

/// <summary>
/// Leading zeros are only written style; these are plain decimal values with gaps that must stay.
/// </summary>
public enum HOG_t
{
	NONE			= 00,
	Cafe_First		= 04,
	Matches_2_2_01	= 05,

	/// <summary>
	/// No member has 06, 11 or 14, so casting one of those ints to HOG_t gives a value with no
	/// name.
	/// </summary>
	HO_Fence_4_2	= 07,
	HO_Sidewalk_5_1	= 08,
	HO_TombStone_9_5_01			= 09,
	HO_Sidewalk_5_1_Chalk		= 10,
	HO_Terrace_1_2_02			= 12,
	Matches_2_2_02				= 13,
	HO_Greenhouse_16_01			= 15,
	HO_Museum_18_Round01		= 16,
	HO_20_Jazzclub_Round01		= 17
}

/// <summary>
/// None is 0 and is the default. The trailing comma after Stun_Chance is allowed in C# and adds
/// nothing.
/// </summary>
public enum ItemBonus
{
	None            = 0,
	Bonus_Health    = 1,
	Bonus_Stamina   = 2,
	Bonus_Power     = 3,
	Bonus_Wisdom    = 4,
	Bonus_Dexterity = 5,
	Life_Steal      = 6,
	Critical_Chance = 7,
	Stun_Chance     = 8,
}

/// <summary>
/// Dummy entries keep the numbers of the real actions fixed.
/// </summary>
public enum Actions_t
{
	NONE						= 000,
	Look						= 001,
	Dummy2						= 002,
	Pickup						= 003,
	Dummy4						= 004,
	CannotPickUp				= 005,
	Hint						= 006,
	Title						= 007
}

/// <summary>
/// States use even numbers only; keep each value when adding entries.
/// </summary>
public enum States_t
{
	NONE						= 000,
	MUSIC_main					= 326,
	MUSIC_main_end				= 328,
	MUSIC_prologue				= 330,
	MUSIC_prologue_end			= 332,
	MUSIC_prologue_started		= 334,
	Hint_Button_Gwen			= 346,
	Hint_Button_Blueprint		= 348,
	main_game_complete			= 352,
	prologue_game_complete		= 354,
	RESTORE_BOOKPAGE_0			= 1000
}

public enum MiniGames_t
{
	/// <summary>
	/// NONE is the only member, so casting any other int to MiniGames_t gives a value with no name.
	/// </summary>
	NONE = 00
}

/// <summary>
/// The leading zeros do not make these octal in C#, so 008 and 009 are valid and equal 8 and 9.
/// </summary>
public enum Filters_t
{
	NONE                   = 000,
	BlackBar               = 001,
	Log                    = 002,
	Hint                   = 003,
	RewardBox              = 004,
	Tutorial               = 005,
	TheBrotherhood         = 006,
	IronStars              = 007,
	CrescentSnake          = 008,
	Epilogue               = 009,
	StrategyGuide          = 010
}

/// <summary>
/// Values count from None at 0 up to BonusDefense at 15 in declaration order.
/// </summary>
public enum StatusEffectType
{
	None,
	Fire,
	Freeze,
	Rock,
	Acid,
	Hyper,
	Electric,
	Teleport,
	Darkness,
	BonusPower,
	BonusSpeed,
	BonusWisdom,
	BonusStamina,
	BonusCrit,
	BonusDamage,
	BonusDefense
}

public enum LightEventListenerType
{
	/// <summary>
	/// OnEnter is 0, so it is what an unassigned field of this type holds.
	/// </summary>
	OnEnter,
	OnStay,
	OnExit,
}
/// <summary>
/// Any method that takes a Light2D and a GameObject and returns void matches this delegate. It
/// receives both the light and the object inside it.
/// </summary>
public delegate void Light2DEvent( Light2D lightObject, GameObject objectInLight );

/// <summary>
/// Implementers expose grid position, two percentage values, a loaded flag, a room and an object id
/// as read-write properties. They also answer whole-number size queries for x and y and offsets for
/// x, y and z.
/// </summary>
public interface DungeonPiece
{
	int PosXProp { get; set; }
	int PosYProp { get; set; }
	float PercentageProp { get; set; }
	float RunningPercentageProp { get; set; }
	bool LoadedProp { get; set; }
	DungeonRoom RoomProp { get; set; }
	string ObjectIDProp { get; set; }

	int GetSizeX();
	int GetSizeY();

	int GetSizeOffsetX();
	int GetSizeOffsetY();
	int GetSizeOffsetZ();

	void Load( DungeonRoom Room );
	void OnUpdate();
}

/// <summary>
/// Hit takes no arguments, so each implementer decides on its own what a hit does.
/// </summary>
public interface DungeonDestructable
{
	void Hit();
}

/// <summary>
/// Values follow declaration order starting at 0, so inserting a member shifts every later value.
/// </summary>
public enum DungeonWallType
	{
		/// <summary>
		/// LookAtName is 0, so default(DungeonWallType) is LookAtName, not Floor.
		/// </summary>
		LookAtName,
		Floor,
		Top,
		Right,
		Bottom,
		Left,
		OuterTopRight,
		OuterBottomRight,
		OuterBottomLeft,
		OuterTopLeft,
		InnerTopRight,
		InnerBottomRight,
		InnerBottomLeft,
		InnerTopLeft,
		SafetyPiece,
		BlackPiece,
		LeftDoor,
		RightDoor,
		UpDoor,
		BottomDoor,
		Trap,
		Chest,
		Clutter
	}

/// <summary>
/// None is 0 here, and TopLeft is 0 in Corner below. Each is the default of its type.
/// </summary>
public enum ClippedBorder {None, Top, Right, Bottom, Left}

public enum Corner {TopLeft, TopRight, BottomLeft, BottomRight}

public delegate void OnFGEventDelegate( FGEvent message );
public delegate void OnVoidDelegate();

/// <summary>
/// None comes last with value 3, so an unassigned HorizontalAnchor is Left, not None.
/// </summary>
public enum HorizontalAnchor {Left, Middle, Right,None}
/// <summary>
/// None is 0, and the trailing comma after AcceptPrimary is allowed and adds nothing.
/// </summary>
public enum InventoryParticle {
	None,
	OnClickPrimary,
	OnClickSecondary,
	AttachedPrimary,
	AcceptPrimary,
}
/// <summary>
/// Being internal, this interface is visible only within its own assembly. Only t can be set. valid
/// and target are read-only.
/// </summary>
internal interface ShowHidePropertyThread
{
	float t { get; set; }
	bool valid { get; }
	GameObject target { get; }
}
/// <summary>
/// Instant is 0 and is the default reveal; SlowFade is 6.
/// </summary>
public enum ShowHideRevealType {Instant, Fade, Slide, FadeSlide, Shrink, FadeShrink, SlowFade}
/// <summary>
/// NONE is 0 and is the default, so an unset platform reads as NONE rather than any real device.
/// </summary>
public enum DevicePlatform {
	NONE,
	Google,
	Amazon,
	Nook,
	iPhone,
	iPad,
	Ouya,
	WindowsMobile
}

/// <summary>
/// Repeat is 0, so an unassigned loop type repeats.
/// </summary>
public enum AnimLoopType
{
	Repeat,
	PingPong,
	DoNotRepeat,
}

public enum FullscreenMovieAutoplayType {PlayOnce, EachTime}

/// <summary>
/// Square is the only member and equals 0.
/// </summary>
public enum CanvasBrushType {
	Square,
}

/// <summary>
/// Free is 0, so an unassigned PurchasePlatform reads as Free.
/// </summary>
public enum PurchasePlatform {Free, Full}

/// <summary>
/// Values run from Loading at 0 to Finished at 6. Comparing stages with &lt; or &gt; follows this
/// declaration order.
/// </summary>
public enum LoadingStage
{
	Loading,
	Initial,
	FirstLoad,
	SecondLoad,
	ThirdLoad,
	PostSceneLoad,
	Finished
}

/// <summary>
/// All is 0 and is the default channel.
/// </summary>
public enum AudioChannels
{
	All,
	SFX,
	Transition,
	Movie,
	Music,
	Enviromental,
	EnviromentalSecond
}

/// <summary>
/// Only English is fixed at 0; the rest count up, so reordering changes their values.
/// </summary>
public enum Languages_t {
	English = 0,
	Spanish,
	German,
	French,
	Japanese
}
