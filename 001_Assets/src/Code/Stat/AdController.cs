/// <summary>
/// Forwards ad actions to AdManager; the interstitial runs as a coroutine on this component.
/// </summary>
[System.Serializable]
public class AdController : UnityEngine.MonoBehaviour {

	public virtual void ShowFullScreen () {
		StartCoroutine(AdManager.ShowInterstitial());
	}
	
	public virtual void ShowBanner () {
		AdManager.ShowAd();
	}
	
	public virtual void HideBanner () {
		AdManager.HideAd();
	}
}
