/*
 * Displays one trait as a button-like item: its icon, its current bonus, its level out of the
 * level cap, its localized name and detail, and either its cost or "MAX". Refresh derives all of
 * this from the saved level in Preferences and from the parent Traits view. A click asks the
 * parent to level the trait up.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using B2Engine;
using Oblarel.Triangle.Models;

namespace Oblarel.Triangle.General.UI
{
	public class TraitBox : ItemBox
	{
		/// <summary>
		/// Chooses the trait that this box displays and upgrades, so it must be set before Refresh
		/// runs.
		/// </summary>
		public Trait.Type type;

		Text level;
		Text advantage;

		public TraitBox ()
		{
		}

		public Traits traits { get { return parent as Traits; } }

		protected override void Awake ()
		{
			base.Awake ();

			level = transform.Find<Text> ("Level");
			advantage = transform.Find<Text> ("Advantage");
		}

		public override void Refresh ()
		{
			int _traitLevel = Preferences.Instance.GetTraitLevel (type);

			// Converts the level into the displayed bonus. At level 3, ExtraTime shows "+ 3.0
			// sec(s)", BonusDuration 3/2 gives "+ 1.5 sec(s)", the three chance traits 3*5 give "+
			// 15.0 %", and the multiplier 3*10 gives "+ 30.0 %". A type not listed here keeps its
			// previous icon and text.
			switch (type) {
			case Trait.Type.ExtraTime:
				icon.sprite = ResourceManager.Instance.GetOrInsert <Sprite>("General.ExtraTime", Resources.Load<Sprite> ("Textures/General/UI/TraitBox/extraTime"));
				advantage.text = string.Format ("+ {0} sec(s)", _traitLevel.ToString ("0.0"));
				break;

			case Trait.Type.BonusDuration:
				icon.sprite = ResourceManager.Instance.GetOrInsert <Sprite>("General.BonusDuration", Resources.Load<Sprite> ("Textures/General/UI/TraitBox/bonusDuration"));
				advantage.text = string.Format ("+ {0} sec(s)", (_traitLevel / 2f).ToString ("0.0"));
				break;

			case Trait.Type.BonusChance:
				icon.sprite = ResourceManager.Instance.GetOrInsert <Sprite>("General.BonusChance", Resources.Load<Sprite> ("Textures/General/UI/TraitBox/bonusChance"));
				advantage.text = string.Format ("+ {0} %", (_traitLevel * 5f).ToString ("0.0"));
				break;

			case Trait.Type.KillerChance:
				icon.sprite = ResourceManager.Instance.GetOrInsert <Sprite>("General.KillerChance", Resources.Load<Sprite> ("Textures/General/UI/TraitBox/killerChance"));
				advantage.text = string.Format ("+ {0} %", (_traitLevel * 5f).ToString ("0.0"));
				break;

			case Trait.Type.WildChance:
				icon.sprite = ResourceManager.Instance.GetOrInsert <Sprite>("General.WildChance", Resources.Load<Sprite> ("Textures/General/UI/TraitBox/wildChance"));
				advantage.text = string.Format ("+ {0} %", (_traitLevel * 5f).ToString ("0.0"));
				break;

			case Trait.Type.TrianglePointMultiplier:
				icon.sprite = ResourceManager.Instance.GetOrInsert <Sprite>("General.TrianglePointMultiplier", Resources.Load<Sprite> ("Textures/General/UI/TraitBox/trianglePointMultiplier"));
				advantage.text = string.Format ("+ {0} %", (_traitLevel * 10f).ToString ("0.0"));
				break;
			}

			// The cap starts at 20 and rises by 5 per prestige; with prestige 2 and level 3 the
			// label reads "Level 3/30".
			int _traitLevelLimit = 20;
			_traitLevelLimit += Preferences.Instance.prestige * 5;
			level.text = string.Format ("Level {0}/{1}", _traitLevel.ToString ("0"), _traitLevelLimit.ToString ("0"));

			string _key = string.Format ("Traits.{0}.Name", type.ToString ());
			title.text = Localization.Get (_key);

			// The cost label shows orange "MAX" or the grey cost, based on the parent's limit
			// check and its GetCost for this trait.
			if (traits.IsReachLevelLimit (type)) {
				cost.text = "MAX";
				cost.color = new Color32 (255, 130, 10, 255);
			}
			else {
				int _cost = traits.GetCost (type);
				cost.text = _cost.ToString ("0");
				cost.color = new Color32 (128, 128, 128, 255);
			}

			_key = string.Format ("Traits.{0}.Detail", type.ToString ());
			detail.text = Localization.Get (_key);
        }

		protected override void OnClick ()
		{
			base.OnClick ();

			// The upgrade itself is left to the parent Traits view; this method does not refresh
			// the box.
			traits.LevelUp (type);
			AudioPlayer.Play ("SFX.Click");
		}
	}
}
