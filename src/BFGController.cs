/*
 * Routes menu buttons and lifecycle events to the BFG, DBGlobal and DBMobileInterface static
 * services for ads, newsletter sign-up, ratings, purchases, friend emails and analytics logging.
 * Both Start and the DBGlobal.onUnlock event lead to OnUnlock, which runs ActionIfUnlocked, so the
 * unlocked state is applied whether the game was unlocked before this object started or while it
 * was live. A saved NewsletterSent flag hides iSplashButton at start, and the same flag is written
 * when BFG reports a sent newsletter. Update turns ads on and off depending on whether
 * ShowHide.CurrentVignette is set.
 */
using UnityEngine;

public class BFGController: MonoBehaviour
{
	public LocalizedStringCollection EmailGameName;
	public DeviceString EmailDeviceName;
	public DeviceString EmailDeviceLink;
	
	public LocalizedStringCollection EmailSubject = new LocalizedStringCollection( string.Empty, string.Empty, string.Empty, string.Empty, string.Empty );
	public LocalizedStringCollection EmailBody = new LocalizedStringCollection( string.Empty, string.Empty, string.Empty, string.Empty, string.Empty );
	
	public LocalizedStringCollection noNetworkAccessTitle;
	public LocalizedStringCollection noNetworkAccessBody;
	
	public LocalizedStringCollection alertOkayButton;
	
	public ActionOnHelper ActionIfUnlocked;
	public ShowHide Upsell;
	
	public ShowHide iSplashButton;
	
	public bool ShowAds;
	/// <summary>
	/// Records whether Update last called BFG.StartAds, so start and stop are each called once per
	/// change instead of every frame.
	/// </summary>
	private bool CurrentlyShowingAds;

	void Start()
	{
		if( DBGlobal.IsUnlocked )
		{
			OnUnlock();
		}

		if( GameSave.GetInt( "NewsletterSent", 0 ) == 1 && iSplashButton != null )
		{
			iSplashButton.Hide();
		}
	}
	
	void OnEnable()
	{
		// Subscribed here and removed in OnDisable, so a disabled or destroyed controller stops
		// receiving unlock and newsletter events.
		DBGlobal.onUnlock += OnUnlock;
		
		BFG.OnNewsletterSent += NewsletterSent;
	}
	
	void OnDisable()
	{
		DBGlobal.onUnlock -= OnUnlock;
		BFG.OnNewsletterSent -= NewsletterSent;
	}
	
	void OnUnlock()
	{
		ActionIfUnlocked.RunAction( gameObject, null );
	}

	void Update()
	{
		// Ads run only while no vignette is showing: a vignette appearing stops them, and
		// CurrentVignette going back to null starts them again.
		if( ShowAds )
		{
			if( CurrentlyShowingAds )
			{
				if( ShowHide.CurrentVignette != null )
				{
					BFG.StopAds();
					CurrentlyShowingAds = false;
				}

			}
			else if( ShowHide.CurrentVignette == null )
			{
				BFG.StartAds();
				CurrentlyShowingAds = true;
			}
		}
	}
	
	public void StartAds()
	{
	}
	
	public void StopAds()
	{
	}
	public void NewsletterSent()
	{
		GameSave.SetInt( "NewsletterSent", 1 );
		
		if( iSplashButton != null )
		{
			iSplashButton.Hide();
		}
	}

	public void iSplash()
	{
		if( Application.internetReachability != NetworkReachability.NotReachable )
		{
			BFG.DisplayNewsletter();
		}
		else
		{
			NetworkNotReachable();
		}
	}
	
	public void TellAFriend()
	{
		BFG.LogTellAFriendTapped();
		
		string subject = EmailSubject.localized;
		string body = EmailBody.localized;
		
		//Replace Any Macros
		string GameName = EmailGameName.localized;
		string Link = EmailDeviceLink.device;
		string Device = EmailDeviceName.device;
		
		// Macros are replaced in the subject and body; for example "Play @game_name on @device"
		// becomes the localized game name and the device string. Only the body gets @link.
		subject = subject.Replace( "@game_name", GameName );
		subject = subject.Replace( "@device", Device );
		
		body = body.Replace( "@game_name", GameName );
		body = body.Replace( "@device", Device );
		body = body.Replace( "@link", Link );

		DBMobileInterface.EmailAFriend( subject, body );
	}
	
	public void Rating()
	{
		// An empty HasRated string means no rating is recorded, so the prompt is offered only
		// until something is saved under that key.
		if( GameSave.GetString( "HasRated", string.Empty ) == string.Empty )
		{
			BFG.PromptRating();	
		}
	}
	
	public void ImmediateRating()
	{
		if( GameSave.GetString( "HasRated", string.Empty ) == string.Empty )
		{
			BFG.ImmediateRating();	
			BFG.OnRating();
		}
	}
	
	public void MoreGames()
	{
		BFG.ShowMoreGames();
	}
	
	public void Support()
	{
		BFG.ShowSupport();
	}
	
	public void PrivacyPolicy()
	{
		BFG.ShowPrivacy();
	}
	
	public void TermsOfService()
	{
		BFG.ShowTerms();	
	}
	
	
	public void NetworkNotReachable()
	{
		
	}
	
	public void EmailAccountNotSetup()
	{
		
	}
	
	public bool IsUnlocked()
	{
		return DBGlobal.IsUnlocked;
	}
	
	public void PurchaseGame()
	{
		if( Utils.InternetReachable() )
		{
			DBGlobal.MakePurchase();
		}
		else
		{

		}
	}
	
	public void ActivatePreviousPurchase()
	{
		DBGlobal.ActivatePreviousPurchase();
	}
	
	public void ForceUnlockGame()
	{
		DBGlobal.UnlockFullGame();
	}
		
	public void ShowUpsell()
	{
		// The upsell is shown only while the game is still locked.
		if( DBGlobal.IsUnlocked == false )
		{
			Upsell.Show( true, true );
		}
	}

	public void RateMainMenuCancel()
	{
		BFG.LogRateMainMenuCanceled();
	}

	public void OptionsShown()
	{
		BFG.LogOptionsShown();
	}

	public void PaywallOnMainMenuShown()
	{
		BFG.LogPurchaseMainMenuShown();
		// The main-menu paywall logs a main-menu event and the shared paywall event tagged
		// "mainmenu"; the in-game paywall uses the tag "paywall".
		BFG.LogPurchasePayWallShown( "mainmenu" );
	}

	public void PaywallInGameShown()
	{
		BFG.LogPurchasePayWallShown( "paywall" );
	}
}
