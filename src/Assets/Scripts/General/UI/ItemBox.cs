/*
 * A Button for item tiles: Awake finds child graphics by path, Initialize wires clicks to the
 * overridable OnClick and calls Refresh, which subclasses fill in.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using B2Engine;
using Oblarel.Triangle.Common.UI;

namespace Oblarel.Triangle.General.UI
{
public class ItemBox : Button {

	public Image background;
	public Text title;
	public Image icon;
	public Text cost;
    public Text detail;

	public MonoBehaviour parent;

	protected virtual void Awake () {
		// Background becomes the click target only if found; otherwise the existing target graphic
		// is kept.
		var _background = transform.Find<Image>("Background");
		if (_background != null) {
			background = _background;
			targetGraphic = background;
		}

		title = transform.Find<Text>("Title");
		icon = transform.Find<Image>("Icon");
		cost = transform.Find<Text>("Cost/Amount");
        detail = transform.Find<Text>("Detail");

	}

    public virtual void Initialize () {
        // Each call adds another listener, so calling Initialize twice runs OnClick twice per
        // click.
        onClick.AddListener(()=>{
            OnClick();
        });

        Refresh();
    }

    protected virtual void OnClick () {
        var message = string.Format("OnClicked ({0})", name);
        Debug.Log(message);
    }

    public virtual void Refresh () {

    }
}
}
