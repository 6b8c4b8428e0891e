// Stand-in for NGUI's widgets as the scripts use them: label text, sprite names, image buttons, TweenPosition.
using UnityEngine;

public class UILabel : MonoBehaviour {
	public string text;
}

public class UISprite : MonoBehaviour {
	public string spriteName;
}

public class UIImageButton : MonoBehaviour {
	public UISprite target;
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
}

public static class TweenPosition {
	// moves the object to the position
	public static void Begin(GameObject go, float duration, Vector3 pos) => go.transform.localPosition = pos;
}
