/// <summary>
/// A persistent component that forwards recommend and score posts to ShareManager without any
/// completion callback.
/// </summary>
[System.Serializable]
public class ShareController : UnityEngine.MonoBehaviour {
	public virtual void Awake () {
		DontDestroyOnLoad(this.gameObject);
	}
	
	public virtual void PostRecommend () {
		ShareManager.PostRecommend(null);
	}
	
	public virtual void PostScore (int score) {
		ShareManager.PostScore(score, null);
	}
}
