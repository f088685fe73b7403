/*
 * Names the scenes, panels, popups, button counts, stores, ad providers and game ids passed among
 * the platform managers, plus small ad and game holders.
 */
namespace TALNETRO
{
	public enum SCENE
	{
		INTRO,
		LOAD,
		MAIN,
		GAME
	}

	public enum PANEL
	{
		/// <summary>
		/// PanelManager starts at NONE, and GameManager.GameHasPriority is true only while the
		/// panel type is NONE.
		/// </summary>
		NONE,
		GAMEOVER,
		FREE_STUFF,
		GAME_SELECTION,
		INVITE_STATUS,
		LOGIN_CHOICE,
		LOGIN_EMAIL,
		REGISTER_EMAIL
	}

	/// <summary>
	/// Close hands a popup's case name to its callback, so renaming a case changes the string the
	/// callbacks receive.
	/// </summary>
	public enum POPUP
	{
		SIMPLE_DIALOG,
		CHARITY,
		EMAIL_FAIL,
		FB_FAILED,
		NO_INTERNET,
		SESSION_EXPIRED,
		TICKET_EARNED,
		VERSION_AVAILABLE,
		VERSION_NEED
	}

	public enum BUTTON_NUM
	{
		NONE,
		ONE,
		TWO
	}

	public enum STORE_TYPE
	{
		InternalStore
	}

	public enum AdProviders
	{
		AdMob,
		SuperSonicAds
	}

	public class AdData
	{
		public AdProviders Providers;
	}

	public enum GameId
	{
		KineticConsole,
		Sling
	}

	public class GameInfo
	{
		/// <summary>
		/// A new GameInfo names Sling until changed; SceneManager creates one this way.
		/// </summary>
		public GameId Id = GameId.Sling;
	}

	// One value per request class in LanlaTix, plus the ones NetworkRequest names.
	public enum REST
	{
		ADD_USER_SCORE_LB,
		ADD_USER_SCORE_PA_LB,
		GET_CURRENT_COUNTDOWN,
		BACKUP,
		ADD_AND_ACTIVATE_BOOSTER,
		ADD_PENDING_REF,
		AGREEMENT,
		CASH_CLAIM,
		GET_ACTIVE_CHARITY,
		UPDATE_USER_CHARITY,
		ENTER_REFERRAL_CODE,
		GET_BOOSTER_SUMM,
		GET_DAILY_BONUS,
		GET_EARNED_LISTS,
		GET_FREE_STUFF,
		GET_PRODUCT_INFO,
		GET_REF_EARNED_LISTS,
		LOGIN_EMAIL,
		LOGIN_FB,
		LOGIN_GUEST,
		LOGOUT,
		GET_ASSET_BUNDLE,
		ASSET_BUNDLE_LOADED,
		GET_TALNETRO_ADS,
		RESET_PASSWORD,
		SOCIAL_TEXT,
		BANK_DEPOSIT,
		BANK_WITHDRAW,
		SUBMIT_PUSH_NOTIFICATION,
		GET_AVG_TICKETS,
		SWITCH_TO_FACEBOOK,
		TRANSFER_TICKET,
		TUTORIAL_SAW
	}
}
