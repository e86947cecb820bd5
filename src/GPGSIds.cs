/// <summary>
/// Holds the Google Play Games achievement and leaderboard ids as string constants, so game code
/// can name an entry instead of writing its raw id when it unlocks an achievement or posts a score.
/// Each value must match the id the service has for that entry exactly, character for character; a
/// wrong id points at a different entry or at none. Because they are const, each value is copied
/// into every call site at compile time, so a changed id takes effect only once the code using it
/// is rebuilt. The constants follow no order, and none depends on another.
/// </summary>
public static class GPGSIds {
	/// <summary>
	/// Achievement ids and leaderboard ids are mixed in one list, and only the achievement_ or
	/// leaderboard_ prefix of the name tells them apart. An unlock call must therefore get an
	/// achievement_ constant and a score submission a leaderboard_ constant; both are plain
	/// strings, so the compiler cannot catch a swap.
	/// </summary>
	public const string achievement_banana_vs_banana = "CgkI6ojL5ZkREAIQEg";
	/// <summary>
	/// The best_time boards take the same kind of string id as the highscore boards. The unit of
	/// the value posted to them is set by the code that submits it and by the board's settings on
	/// the service, not by this constant.
	/// </summary>
	public const string leaderboard_best_time_level_18 = "CgkI6ojL5ZkREAIQTQ";
	/// <summary>
	/// These are compile-time fields, not entries in a table, so a level number cannot be turned
	/// into its constant without reflection. Mapping a level to its leaderboard takes an explicit
	/// switch or lookup over these names.
	/// </summary>
	public const string leaderboard_highscore_level_11 = "CgkI6ojL5ZkREAIQHg";
	public const string leaderboard_highscore_level_12 = "CgkI6ojL5ZkREAIQHw";
	public const string achievement_normal_mode = "CgkI6ojL5ZkREAIQCA";
	public const string achievement_banana_giga_boss = "CgkI6ojL5ZkREAIQDg";
	public const string achievement_easy_mode = "CgkI6ojL5ZkREAIQBw";
	public const string achievement_king_mode = "CgkI6ojL5ZkREAIQCg";
	public const string achievement_banana_mega_boss = "CgkI6ojL5ZkREAIQDQ";
	/// <summary>
	/// The endless level has two boards, this one for the highest wave and
	/// leaderboard_highscore_endless_level further down. They have different ids, so each result
	/// has to be posted to its own board.
	/// </summary>
	public const string leaderboard_highest_wave_endless_level = "CgkI6ojL5ZkREAIQHQ";
	/// <summary>
	/// The numeric suffix is part of the name as it stands. Names such as level_410 and level_41
	/// are distinct constants with different ids, so mistyping one for the other posts to the wrong
	/// board and still compiles.
	/// </summary>
	public const string leaderboard_best_time_level_410 = "CgkI6ojL5ZkREAIQbQ";
	public const string leaderboard_best_time_level_39 = "CgkI6ojL5ZkREAIQYg";
	public const string leaderboard_highscore_level_21 = "CgkI6ojL5ZkREAIQKA";
	public const string leaderboard_highscore_level_22 = "CgkI6ojL5ZkREAIQKQ";
	public const string leaderboard_highscore_level_23 = "CgkI6ojL5ZkREAIQKg";
	public const string leaderboard_highscore_level_24 = "CgkI6ojL5ZkREAIQKw";
	public const string leaderboard_highscore_level_25 = "CgkI6ojL5ZkREAIQLA";
	/// <summary>
	/// An achievement constant only identifies the achievement. Whether it unlocks in one step or
	/// counts up toward a target is set on the service and by the call made with the id.
	/// </summary>
	public const string achievement_banana_king = "CgkI6ojL5ZkREAIQDw";
	public const string achievement_expert_mode = "CgkI6ojL5ZkREAIQCQ";
	public const string leaderboard_best_time_level_19 = "CgkI6ojL5ZkREAIQTg";
	public const string leaderboard_highscore_level_31 = "CgkI6ojL5ZkREAIQMg";
	public const string leaderboard_highscore_level_32 = "CgkI6ojL5ZkREAIQMw";
	public const string leaderboard_highscore_level_33 = "CgkI6ojL5ZkREAIQNA";
	public const string leaderboard_highscore_level_34 = "CgkI6ojL5ZkREAIQNQ";
	public const string leaderboard_highscore_level_13 = "CgkI6ojL5ZkREAIQIA";
	public const string leaderboard_highscore_level_14 = "CgkI6ojL5ZkREAIQIQ";
	public const string leaderboard_highscore_level_15 = "CgkI6ojL5ZkREAIQIg";
	public const string leaderboard_highscore_level_16 = "CgkI6ojL5ZkREAIQIw";
	public const string leaderboard_highscore_level_17 = "CgkI6ojL5ZkREAIQJA";
	public const string leaderboard_highscore_level_18 = "CgkI6ojL5ZkREAIQJQ";
	public const string leaderboard_highscore_level_19 = "CgkI6ojL5ZkREAIQJg";
	/// <summary>
	/// leaderboard_highscore_level_410 and leaderboard_best_time_level_410 are separate boards with
	/// separate ids. A level can have both a highscore entry and a best-time entry, and each must
	/// be posted to on its own.
	/// </summary>
	public const string leaderboard_highscore_level_410 = "CgkI6ojL5ZkREAIQRQ";
	public const string achievement_gravity_home = "CgkI6ojL5ZkREAIQEQ";
	public const string achievement_powerups_are_for_noobs = "CgkI6ojL5ZkREAIQFw";
	public const string leaderboard_highscore_level_41 = "CgkI6ojL5ZkREAIQPA";
	public const string leaderboard_highscore_level_42 = "CgkI6ojL5ZkREAIQPQ";
	public const string leaderboard_highscore_level_43 = "CgkI6ojL5ZkREAIQPg";
	public const string leaderboard_highscore_level_44 = "CgkI6ojL5ZkREAIQPw";
	public const string leaderboard_highscore_level_45 = "CgkI6ojL5ZkREAIQQA";
	public const string leaderboard_highscore_level_46 = "CgkI6ojL5ZkREAIQQQ";
	public const string leaderboard_highscore_level_26 = "CgkI6ojL5ZkREAIQLQ";
	public const string leaderboard_highscore_level_27 = "CgkI6ojL5ZkREAIQLg";
	public const string leaderboard_highscore_level_28 = "CgkI6ojL5ZkREAIQLw";
	public const string leaderboard_highscore_level_29 = "CgkI6ojL5ZkREAIQMA";
	public const string achievement_banana_rider = "CgkI6ojL5ZkREAIQFQ";
	public const string leaderboard_best_time_level_210 = "CgkI6ojL5ZkREAIQWQ";
	public const string achievement_whos_your_banana = "CgkI6ojL5ZkREAIQGA";
	public const string leaderboard_best_time_level_310 = "CgkI6ojL5ZkREAIQYw";
	public const string leaderboard_highscore_level_310 = "CgkI6ojL5ZkREAIQOw";
	public const string leaderboard_best_time_level_42 = "CgkI6ojL5ZkREAIQZQ";
	public const string leaderboard_best_time_level_11 = "CgkI6ojL5ZkREAIQRg";
	public const string leaderboard_best_time_level_12 = "CgkI6ojL5ZkREAIQRw";
	public const string leaderboard_best_time_level_13 = "CgkI6ojL5ZkREAIQSA";
	public const string leaderboard_best_time_level_14 = "CgkI6ojL5ZkREAIQSQ";
	public const string leaderboard_best_time_level_15 = "CgkI6ojL5ZkREAIQSg";
	public const string leaderboard_best_time_level_16 = "CgkI6ojL5ZkREAIQSw";
	public const string leaderboard_best_time_level_17 = "CgkI6ojL5ZkREAIQTA";
	public const string leaderboard_highscore_level_35 = "CgkI6ojL5ZkREAIQNg";
	public const string leaderboard_highscore_level_36 = "CgkI6ojL5ZkREAIQNw";
	public const string leaderboard_highscore_level_37 = "CgkI6ojL5ZkREAIQOA";
	public const string leaderboard_highscore_level_38 = "CgkI6ojL5ZkREAIQOQ";
	public const string leaderboard_highscore_level_39 = "CgkI6ojL5ZkREAIQOg";
	public const string leaderboard_best_time_level_110 = "CgkI6ojL5ZkREAIQTw";
	public const string achievement_banana_boss = "CgkI6ojL5ZkREAIQCw";
	public const string leaderboard_best_time_level_32 = "CgkI6ojL5ZkREAIQWw";
	public const string leaderboard_best_time_level_21 = "CgkI6ojL5ZkREAIQUA";
	public const string leaderboard_best_time_level_22 = "CgkI6ojL5ZkREAIQUQ";
	public const string leaderboard_best_time_level_23 = "CgkI6ojL5ZkREAIQUg";
	public const string leaderboard_best_time_level_24 = "CgkI6ojL5ZkREAIQUw";
	public const string leaderboard_best_time_level_25 = "CgkI6ojL5ZkREAIQVA";
	public const string leaderboard_best_time_level_26 = "CgkI6ojL5ZkREAIQVQ";
	public const string leaderboard_best_time_level_27 = "CgkI6ojL5ZkREAIQVg";
	public const string leaderboard_best_time_level_28 = "CgkI6ojL5ZkREAIQVw";
	public const string leaderboard_best_time_level_29 = "CgkI6ojL5ZkREAIQWA";
	public const string leaderboard_highscore_level_47 = "CgkI6ojL5ZkREAIQQg";
	public const string leaderboard_highscore_level_48 = "CgkI6ojL5ZkREAIQQw";
	public const string leaderboard_highscore_level_49 = "CgkI6ojL5ZkREAIQRA";
	public const string achievement_banana_big_boss = "CgkI6ojL5ZkREAIQDA";
	public const string achievement_get_over_here = "CgkI6ojL5ZkREAIQEw";
	public const string leaderboard_best_time_level_31 = "CgkI6ojL5ZkREAIQWg";
	public const string achievement_banana_danse = "CgkI6ojL5ZkREAIQFA";
	public const string leaderboard_best_time_level_33 = "CgkI6ojL5ZkREAIQXA";
	public const string leaderboard_best_time_level_34 = "CgkI6ojL5ZkREAIQXQ";
	public const string leaderboard_best_time_level_35 = "CgkI6ojL5ZkREAIQXg";
	public const string leaderboard_best_time_level_36 = "CgkI6ojL5ZkREAIQXw";
	public const string leaderboard_best_time_level_37 = "CgkI6ojL5ZkREAIQYA";
	public const string leaderboard_best_time_level_38 = "CgkI6ojL5ZkREAIQYQ";
	public const string leaderboard_highscore_level_210 = "CgkI6ojL5ZkREAIQMQ";
	public const string achievement_banana_true_king = "CgkI6ojL5ZkREAIQEA";
	public const string leaderboard_highscore_endless_level = "CgkI6ojL5ZkREAIQHA";
	public const string leaderboard_highscore_level_110 = "CgkI6ojL5ZkREAIQJw";
	public const string leaderboard_best_time_level_41 = "CgkI6ojL5ZkREAIQZA";
	public const string achievement_whos_your_king = "CgkI6ojL5ZkREAIQGQ";
	public const string leaderboard_best_time_level_43 = "CgkI6ojL5ZkREAIQZg";
	public const string leaderboard_best_time_level_44 = "CgkI6ojL5ZkREAIQZw";
	public const string leaderboard_best_time_level_45 = "CgkI6ojL5ZkREAIQaA";
	public const string leaderboard_best_time_level_46 = "CgkI6ojL5ZkREAIQaQ";
	public const string leaderboard_best_time_level_47 = "CgkI6ojL5ZkREAIQag";
	public const string leaderboard_best_time_level_48 = "CgkI6ojL5ZkREAIQaw";
	public const string leaderboard_best_time_level_49 = "CgkI6ojL5ZkREAIQbA";
	public const string achievement_banana_flipper = "CgkI6ojL5ZkREAIQFg";
}
