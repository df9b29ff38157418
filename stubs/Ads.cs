// Stand-ins for the ad network: no ads here. An interstitial is loaded only when a test says so; the
// rewarded ad's button counts the ad as watched at once.
using UnityEngine;

public class ReklamInterstitial : MonoBehaviour
{
	public bool Loaded;
	public void Show() => Loaded = false;
}

public class RewardedAds : MonoBehaviour
{
	public GameObject MultipleButton;
	// The handler of MultipleButton.
	public void ShowRewardedAd()
	{
		MultipleButton.SetActive(false);
		GetComponent<ControlObject>().RewardedPoint();
	}
}
