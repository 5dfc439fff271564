// Stand-in for Google Mobile Ads (GoogleMobileAds.Api): no ad server is reached. A loaded ad
// is shown by printing what a player would see.
using UnityEngine;

namespace GoogleMobileAds.Api {
	public class AdRequest {
		public class Builder {
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class AdSize {
		public static readonly AdSize Banner = new AdSize();
	}

	public enum AdPosition { Top, Bottom }

	public class BannerView {
		readonly AdPosition position;
		bool loaded, visible;
		public BannerView(string adUnitId, AdSize adSize, AdPosition position) { this.position = position; }
		/// <summary>
		/// Loads at once and shows nothing; the real banner loads asynchronously and then appears
		/// by itself.
		/// </summary>
		public void LoadAd(AdRequest request) { loaded = true; }
		public void Show() {
			if (!loaded || visible) return;
			visible = true;
			Engine.Output("ad: banner shown at the " + position.ToString().ToLower());
		}
		public void Hide() {
			if (!visible) return;
			visible = false;
			Engine.Output("ad: banner hidden");
		}
		public void Destroy() { Hide(); loaded = false; }
	}

	public class InterstitialAd {
		bool loaded;
		public InterstitialAd(string adUnitId) { }
		public void LoadAd(AdRequest request) { loaded = true; }
		public bool IsLoaded() { return loaded; }
		// A shown interstitial is used up.
		public void Show() {
			if (!loaded) return;
			loaded = false;
			Engine.Output("ad: full-screen interstitial shown");
		}
		public void Destroy() { loaded = false; }
	}
}
