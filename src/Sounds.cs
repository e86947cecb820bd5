/*
 * Lists every sound the game can play as an enum member, each carrying its event path in a Path
 * attribute. The number and the path of a member are independent: the number is what code and
 * Unity-serialized fields store, since Unity saves enums as integers, and the path names the event
 * to play. Some members have explicit values (0, 42, 45, 66, 68, 135). Each of these equals the
 * value the count would reach anyway, so today the numbers run from 0 to 145 with no gaps. A
 * member added inside a section moves every later number up by one until the next explicit value.
 */
using UnityEngine;

public enum Sounds
{
	// UI
    [Path("event:/UI/Uis_placeHolder")]		uiPlaceHolder = 0,
	[Path("event:/UI/Uis_GameStart")]		uiGameStart,
	[Path("event:/UI/Uis_GamePause")]		uiGamePause,			// Game On -
	/// <summary>
	/// The member name does not have to match the path's folder. This UI member plays an event from
	/// the Player folder, and the path alone decides which sound plays.
	/// </summary>
	[Path("event:/Player/_generic/playerGrabEnemie")] uiGrab,
	[Path("event:/UI/Uis_Combo")]			uiScoreCombo,			// Combo

	[Path("event:/UI/Uis_ScoreBlink")]		uiScoreBlink,			// Blink
	[Path("event:/UI/Uis_ScoreMax")]		uiScoreMax,
	[Path("event:/UI/Uis_ScoreComplete")]	uiScoreComplete,
	[Path("event:/UI/Uis_ScoreBanana")]		uiBanana,
	[Path("event:/UI/Uis_MobLeft")]			uiMobLeft,
	[Path("event:/UI/Uis_BananaIntro")]		uiBananaIntro,			// Banana incoming !
	[Path("event:/UI/Uis_CurrentWaveIn")]	uiCurrentWaveIn,
	[Path("event:/UI/Uis_CurrentWaveOut")]	uiCurrentWaveOut,		// New incoming ?
	[Path("event:/UI/Uis_BtnGameStart")]	uiBtnStart,
	[Path("event:/UI/Uis_BtnHome")]			uiBtnHome,
	[Path("event:/UI/Uis_BtnScroll")]		uiBtnScroll,
	[Path("event:/UI/Uis_BtnScrollNo")]		uiBtnScrollNo,
	[Path("event:/UI/Uis_BtnValidation")]	uiBtnValidation,
	[Path("event:/UI/Uis_BtnRetry")]		uiBtnRetry,
	[Path("event:/UI/Uis_BtnGameCenter")]	uiBtnGameCenter,
	[Path("event:/UI/Uis_KingSelection")]	uiKingSelection,
	[Path("event:/UI/Uis_BtnLevel")]		uiBtnLevel,				// Where's my level
	[Path("event:/UI/Uis_PannelKings")]		uiPannelKings,
	[Path("event:/UI/Uis_PannelSideOpen")]	uiPannelOpen,
	[Path("event:/UI/Uis_PannelSideClose")]	uiPannelClose,			// GUI Object close
	[Path("event:/UI/Uis_VictoryScore")]	uiVictoryScore,
	[Path("event:/UI/Uis_VictoryScoreEnd")]	uiVictoryScoreEnd,
	[Path("event:/UI/Uis_VictoryTime")]		uiVictoryTime,
	[Path("event:/UI/Uis_VictoryTimeEnd")]	uiVictoryTimeEnd,
	[Path("event:/UI/Uis_VictoryPannelClose")] uiVictoryPannelClose,
	[Path("event:/UI/Uis_VictoryPannelOpen")]	uiVictoryPannelOpen,
	[Path("event:/UI/Uis_VictoryNewRecord")]	uiVictoryNewRecord,
	[Path("event:/UI/Uis_VictoryCrownNew")]	uiVictoryCrownNew,
	[Path("event:/UI/Uis_VictoryCrownAdd")]	uiVictoryCrownAdd,
	[Path("event:/UI/Uis_VictoryReward")]	uiVictoryReward,
	[Path("event:/UI/Uis_VictoryDrumroll")]			uiVictoryDrumroll,
	[Path("event:/UI/Uis_VictoryDrumrollEnd")]		uiVictoryDrumrollEnd,
	[Path("event:/UI/Uis_VictoryRewardEnd")]		uiVictoryRewardEnd,
	[Path("event:/UI/Uis_TutoWaitingPlayer")]			uiTutoWaitingPlayer,
	[Path("event:/UI/Uis_TutoPlayerAction")]			uiTutoActionPlayer,
	[Path("event:/UI/Uis_PowerAvailable")]				uiPowerFeedback,
	[Path("event:/UI/Uis_GameTransition")]				uiGameTransition,
    

    // Ambience
    [Path("event:/Ambience/envBumperA")]						envBumper = 42,
    [Path("event:/Ambience/envPortal")]							envPortal,
	[Path("event:/Ambience/envElectricTrap")]	                envElectricTrap,

	// King Tongue
	[Path("event:/Player/_generic/playerBoost")]				ktBoost = 45,
	[Path("event:/Player/_generic/playerTongue")]				ktTongue,			// Frog Tongue !
	[Path("event:/Player/_generic/playerTransform")]			ktTransform,		// Evol on Switch
	[Path("event:/Player/_generic/playerHitWall")]				ktHitWall,
	[Path("event:/Player/KingTongue/playerKtLastPunch")]		ktLastPunch,
	[Path("event:/Player/KingTongue/playerKtDeath")]			ktDeath,
	[Path("event:/Player/KingTongue/playerPowerShockwave")]		ktPowerShockwave,
	/* King Tongue */

	// Hong Tongue
	[Path("event:/Player/HongTongue/playerHtLastPunch")]		htLastPunch,
	[Path("event:/Player/HongTongue/playerHtDeath")]			htDeath,
	/// <summary>
	/// This member has the kt prefix but sits in the Hong Tongue section with a HongTongue path.
	/// Look up a sound by its member name as written, not by a prefix pattern.
	/// </summary>
	[Path("event:/Player/HongTongue/playerPowerPaintball")]		ktPowerPaintball,
	/* Hong Tongue */

	// Ding Tongue
	[Path("event:/Player/DingTongue/playerDtLastPunch")]		dtLastPunch,
	[Path("event:/Player/DingTongue/playerDtDeath")]			dtDeath,
	[Path("event:/Player/DingTongue/playerPowerNinja")]			ktPowerNinja,
	[Path("event:/Player/DingTongue/playerPowerNinjaLines")]	ktPowerNinjaLines,
	[Path("event:/Player/DingTongue/playerPowerNinjaUp")]		ktPowerNinjaUp,
	[Path("event:/Player/DingTongue/playerPowerNinjaEnd")]		ktPowerNinjaEnd,
	/* Ding Tongue */

	// Queen Tongue
	[Path("event:/Player/QueenTongue/playerQtLastPunch")]		qtLastPunch,
	[Path("event:/Player/QueenTongue/playerQtDeath")]			qtDeath,
	[Path("event:/Player/QueenTongue/playerPowerLoveIn")]		qtPowerLoveIn,
	[Path("event:/Player/QueenTongue/playerPowerLoveOut")]		qtPowerLoveOut,
	[Path("event:/Player/QueenTongue/playerPowerLoveParticules")]	qtPowerLoveParticules,
	/* Queen Tongue */

	// Common Banana
	[Path("event:/Banana/_generic/bananaSpawn")]				bananaSpawn = 66,
	[Path("event:/Banana/_generic/bananaImpact")]				bananaImpact,
	/* Common Banana */

	/************************************************
	/* BASIC BOSS ACTIONS
	/***********************************************/
	// Bananacopter
	[Path("event:/Banana/Bananacopter/bananacopterMove")]			bananacopterMove = 68,
	[Path("event:/Banana/Bananacopter/bananacopterHit")]			bananacopterHit,
	[Path("event:/Banana/Bananacopter/bananacopterFire")]			bananacopterFire,
	[Path("event:/Banana/Bananacopter/bananacopterFirePre")]		bananacopterFirePre,
	[Path("event:/Banana/Bananacopter/bananacopterMissile")]		bananacopterMissile,
	[Path("event:/Banana/Bananacopter/bananacopterMissileExplose")]	bananacopterMissileExplose,
	[Path("event:/Banana/Bananacopter/bananacopterExplose")]		bananacopterExplose,
	[Path("event:/Banana/Bananacopter/bananacopterSpawn")]			bananacopterSpawn,
	[Path("event:/Banana/Bananacopter/bananacopterProjectile")]		bananacopterProj,
	[Path("event:/Banana/Bananacopter/bananacopterVoShrt")]			bananacopterVoShrtReac,
	/* Bananacopter */

	// Bananazooka
	[Path("event:/Banana/Bananazooka/bananazookaHit")]				bananazookaHit,
	[Path("event:/Banana/Bananazooka/bananazookaFire")]				bananazookaFire,
	[Path("event:/Banana/Bananazooka/bananazookaFirePre")]			bananazookaFirePre,
	[Path("event:/Banana/Bananazooka/bananazookaMissileExplose")]	bananazookaMissileExplose,
	[Path("event:/Banana/Bananazooka/bananazookaExplose")]			bananazookaExplose,
	[Path("event:/Banana/Bananazooka/bananazookaVoiShrt")]			bananazookaVoiShrtReac,
	[Path("event:/Banana/Bananazooka/bananazookaVoiProj")]			bananazookaProj,
	/* Bananazooka */

	// Superbanana
	[Path("event:/Banana/Superbanana/superbananaTransform")]		superbananaTransform,
	/// <summary>
	/// The member is called Death while its path ends in Explose. The path is what selects the
	/// sound, so renaming the member does not change what plays.
	/// </summary>
	[Path("event:/Banana/Superbanana/superbananaExplose")]			superbananaDeath,
	[Path("event:/Banana/Superbanana/superbananaVoiShrt")]			superbananaVoiShrtReac,
	[Path("event:/Banana/Superbanana/superbananaHit")]				superbananaHit,
	[Path("event:/Banana/Superbanana/superbananaVoiProj")]			superbananaProj,
	/* Superbanana */

	// Bananagrenade
	[Path("event:/Banana/Bananagrenade/bananagrenadeVoiShrt")]		bananagrenadeVoiShrtReac,
	[Path("event:/Banana/Bananagrenade/bananagrenadeVoiProj")]		bananagrenadeProj,
	[Path("event:/Banana/Bananagrenade/bananagrenadeHit")]			bananagrenadeHit,
	[Path("event:/Banana/Bananagrenade/bananagrenadeExplose")]		bananagrenadeExplose,
	[Path("event:/Banana/Bananagrenade/bananagrenadeFire")]			bananagrenadeFire,
	[Path("event:/Banana/Bananagrenade/bananagrenadeFirePre")]		bananagrenadeFirePre,
	[Path("event:/Banana/Bananagrenade/bananagrenadeGrenadeExplose")]	bananagrenadeGrenadeExplose,
	[Path("event:/Banana/Bananagrenade/bananagrenadeGrenade")]		bananagrenadeGrenade,
	/* Bananagrenade */

	// Bananabunker
	[Path("event:/Banana/Bananabunker/bananabunkerVoShrt")]			bananabunkerVoShrtReac,
	[Path("event:/Banana/Bananabunker/bananabunkerClose")]			bananabunkerClose,
	[Path("event:/Banana/Bananabunker/bananabunkerOpen")]			bananabunkerOpen,
	[Path("event:/Banana/Bananabunker/bananabunkerHit")]			bananabunkerHit,
	[Path("event:/Banana/Bananabunker/bananabunkerExplose")]		bananabunkerExplose,
	/* Bananabunker */

	// Bananapichon
	[Path("event:/Banana/Bananapichon/bananapichonVoiShrt")]		bananapichonVoiShrtReac,
	[Path("event:/Banana/Bananapichon/bananapichonVoiProj")]		bananapichonProj,
	[Path("event:/Banana/Bananapichon/bananapichonHit")]			bananapichonHit,
	[Path("event:/Banana/Bananapichon/bananapichonExplose")]		bananapichonExplose,
	[Path("event:/Banana/Bananapichon/bananapichonFire")]			bananapichonFire,
	[Path("event:/Banana/Bananapichon/bananapichonFirePre")]		bananapichonFirePre,
	[Path("event:/Banana/Bananapichon/bananapichonMissile")]		bananapichonMissile,
	[Path("event:/Banana/Bananapichon/bananapichonProjectile")]		bananapichonProjectile,
	/// <summary>
	/// A path must match the event name where the sound is defined, character for character. It is
	/// kept exactly as written even where its spelling differs from the member name; the same
	/// applies to banazaiProj and banazaiExplose below.
	/// </summary>
	[Path("event:/Banana/Bananapichon/bananpichonMove")]			bananapichonMove,
	/* Bananapichon */

	// Banazai
	[Path("event:/Banana/Banazai/banazaiVoiShrt")]					banazaiVoiShrtReac,
	[Path("event:/Banana/Banazai/bananzaiVoiProjj")]				banazaiProj,
	[Path("event:/Banana/Banazai/banazaiHit")]						banazaiHit,
	[Path("event:/Banana/Banazai/bananzaiExplose")]					banazaiExplose,
	[Path("event:/Banana/Banazai/banazaiFire")]						banazaiFire,
	[Path("event:/Banana/Banazai/banazaiFirePre")]					banazaiFirePre,
	[Path("event:/Banana/Banazai/banazaiProjectile")]				banazaiProjectile,
	[Path("event:/Banana/Banazai/banazaiMove")]						banazaiMove,
	/* Banazai */

	// Bananaballon
	[Path("event:/Banana/Bananaballon/bananaballonVoShrt")]			bananaballonVoShrt,
	[Path("event:/Banana/Bananaballon/bananaballonVoProj")]			bananaballonVoProj,
	[Path("event:/Banana/Bananaballon/bananaballonHit")]			bananaballonHit,
	[Path("event:/Banana/Bananaballon/bananaballonExplose")]		bananaballoExplose,
	[Path("event:/Banana/Bananaballon/bananaballonFire")]			bananaballonFire,
	[Path("event:/Banana/Bananaballon/bananaballonFirePre")]		bananaballoFirePre,
	[Path("event:/Banana/Bananaballon/bananaballonMine")]			bananaballonMine,
	[Path("event:/Banana/Bananaballon/bananaballonProjectile")]		bananaballonProjectile,
	[Path("event:/Banana/Bananaballon/bananaballonMove")]			bananaballonMove,
	/* Bananaballon */

	// Banadino
	[Path("event:/Banana/Bananadino/bananadinoVoiShrt")]			bananadinoVoiShrt,
	[Path("event:/Banana/Bananadino/bananadinoHit")]				bananadinoHit,
	[Path("event:/Banana/Bananadino/bananadinoExplose")]			bananadinoExplose,
	[Path("event:/Banana/Bananadino/bananadinoFire")]				bananadinoFire,
	[Path("event:/Banana/Bananadino/bananadinoFirePre")]			bananadinoFirePre,
	[Path("event:/Banana/Bananadino/bananadinoFsp")]				bananadinoFsp,
	/* Banadino */

	/***********************************************
	/* BASIC BOSS ACTIONS
	/**********************************************/

    // Background Music
	[Path("event:/Music/KT_MUS00")]              musicMenu = 135,
    [Path("event:/Music/KT_MUSb")]              musicTuto,
    /// <summary>
    /// musicLv01 to musicLv05 are 137 to 141, one apart, as long as nothing is inserted between
    /// them.
    /// </summary>
    [Path("event:/Music/KT_MUS01")]             musicLv01,
    [Path("event:/Music/KT_MUS02")]             musicLv02,
    [Path("event:/Music/KT_MUS03")]             musicLv03,
    [Path("event:/Music/KT_MUS04")]             musicLv04,
    [Path("event:/Music/KT_MUS05")]             musicLv05,

    /// <summary>
    /// The jingles are 142 to 145. The comma after the last member is allowed and adds no value.
    /// </summary>
    [Path("event:/Music/jingles/Jingle_Victory")]            musicJingleWin,
	[Path("event:/Music/jingles/Jingle_Lose")]               musicJingleGameOver,
	[Path("event:/Music/jingles/Jingle_NewRecord")]          musicJingleNewRecord,
	[Path("event:/Music/jingles/Jingle_NewWorld")]           musicJingleNewWorld,
}
