// Stand-in for the AdMob ads plug-in (AndroidAdMobController, GoogleMobileAdBanner, GADBannerSize):
// the unit ids are kept, a banner loads on the frame after it is created and shows when asked, an
// interstitial loads at once and, when shown, opens and closes at once. What a player would see is
// printed, one line each.
using System;
using System.Collections.Generic;
using SA.Common.Pattern;
using UnityEngine;

public enum GADBannerSize
{
	BANNER
}

public class GoogleMobileAdBanner
{
	private readonly TextAnchor anchor;
	private readonly GADBannerSize size;
	private readonly string unitId;
	// Show or Hide asked for before the banner loaded; null when neither was.
	private bool? visibilityAsked;

	internal GoogleMobileAdBanner(TextAnchor anchor, GADBannerSize size, string unitId)
	{
		this.anchor = anchor;
		this.size = size;
		this.unitId = unitId;
		ShowOnLoad = true;
	}

	public bool ShowOnLoad { get; set; }

	internal bool IsLoaded { get; private set; }

	public bool IsOnScreen { get; private set; }

	public void Show()
	{
		if (!IsLoaded)
		{
			visibilityAsked = true;
			return;
		}
		if (IsOnScreen)
		{
			return;
		}
		IsOnScreen = true;
		Debug.Log("[Ad] Banner ad (" + size + ") shows at " + anchor + " (unit " + unitId + ")");
	}

	public void Hide()
	{
		if (!IsLoaded)
		{
			visibilityAsked = false;
			return;
		}
		if (!IsOnScreen)
		{
			return;
		}
		IsOnScreen = false;
		Debug.Log("[Ad] Banner ad hidden");
	}

	internal void Load()
	{
		if (IsLoaded)
		{
			return;
		}
		IsLoaded = true;
		bool show = visibilityAsked.HasValue ? visibilityAsked.Value : ShowOnLoad;
		visibilityAsked = null;
		if (show)
		{
			Show();
		}
	}
}

public class AndroidAdMobController : SA_Singleton<AndroidAdMobController>
{
	public event Action OnInterstitialLoaded;
	public event Action OnInterstitialFailedLoading;
	public event Action OnInterstitialOpened;
	public event Action OnInterstitialClosed;

	private string bannersUnitId;
	private string interstitialsUnitId;
	private bool interstitialLoaded;
	private readonly List<GoogleMobileAdBanner> loadingBanners = new List<GoogleMobileAdBanner>();

	public void Init(string bannersUnitId, string interstitialsUnitId)
	{
		this.bannersUnitId = bannersUnitId;
		this.interstitialsUnitId = interstitialsUnitId;
	}

	public void SetBannersUnitID(string unitId)
	{
		bannersUnitId = unitId;
	}

	public void SetInterstisialsUnitID(string unitId)
	{
		interstitialsUnitId = unitId;
	}

	public GoogleMobileAdBanner CreateAdBanner(TextAnchor anchor, GADBannerSize size)
	{
		GoogleMobileAdBanner banner = new GoogleMobileAdBanner(anchor, size, bannersUnitId);
		loadingBanners.Add(banner);
		return banner;
	}

	public void LoadInterstitialAd()
	{
		if (string.IsNullOrEmpty(interstitialsUnitId))
		{
			if (OnInterstitialFailedLoading != null)
			{
				OnInterstitialFailedLoading();
			}
			return;
		}
		interstitialLoaded = true;
		if (OnInterstitialLoaded != null)
		{
			OnInterstitialLoaded();
		}
	}

	public void ShowInterstitialAd()
	{
		if (!interstitialLoaded)
		{
			Debug.Log("[Ad] No interstitial ad loaded: nothing shows");
			return;
		}
		interstitialLoaded = false;
		Debug.Log("[Ad] Full-screen interstitial ad shows and is closed (unit " + interstitialsUnitId + ")");
		if (OnInterstitialOpened != null)
		{
			OnInterstitialOpened();
		}
		if (OnInterstitialClosed != null)
		{
			OnInterstitialClosed();
		}
	}

	// Banners made during a frame finish loading on the next one.
	private void Update()
	{
		if (loadingBanners.Count == 0)
		{
			return;
		}
		GoogleMobileAdBanner[] loaded = loadingBanners.ToArray();
		loadingBanners.Clear();
		foreach (GoogleMobileAdBanner banner in loaded)
		{
			banner.Load();
		}
	}
}
