/// <summary>
/// Each event code has an explicit integer, so the number sent for an event stays the same when
/// members are reordered or added; for example, LEVEL_START is 307 even though it is declared after
/// 308.
/// </summary>
public enum GameEvent
{
    CLICK_LEVEL_MENU = 306,
    CLICK_START      = 308,
    LEVEL_START      = 307,
    WAVE_WIN         = 309,
    LEVEL_FAIL       = 310,
    LEVEL_WIN        = 311,
    INFINITE_MODE_END= 312,
    POWER_FULL       = 313,
    POWER_USAGE      = 314,
    COMBO_MAX_WAS_REACHED = 315,
	BANANA_KILL      = 316,
	ATTITUDE_UNLOCK  = 317,
	CHARACTER_UNLOCK = 318,
	ACHIEVEMENT_UNLOCK = 319,
	//! Big Events Only.
	IOS_JAILBREAK = 525,
    DISPLAY_AD = 579,
    IAP_PURCHASED    = 678
}
