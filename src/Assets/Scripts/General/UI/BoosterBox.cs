/*
 * A shop tile for one booster type. Refresh fills the icon, the localized name and detail, the
 * price and an owned or not-owned label from `type`. A click passes that type to the parent
 * Boosters view's Purchase. Ownership is read once at the start of Refresh and only picks the
 * state label.
 */
namespace Oblarel.Triangle.General.UI
{
    using UnityEngine;
    using UnityEngine.UI;
    using Oblarel.Triangle.Models;

	public class BoosterBox : ItemBox
	{
		public	Booster.Type			type;
		public	Text					state;

        /// <summary>
        /// The `as` cast gives null when the parent is not a Boosters view, and Refresh and OnClick
        /// both dereference the result.
        /// </summary>
        public Boosters boosters
        {
            get { return this.parent as Boosters; }
        }

        protected override void Awake()
        {
            base.Awake();

            this.state = this.transform.Find<Text>("State");
        }

		public override void Refresh()
		{
            // Read before the icon switch, but used only for the state label at the end.
            bool exists = Toolbox.Exists(this.type);

            switch (this.type)
            {
                case Booster.Type.Sandglass:
                {
                    // The Resources.Load argument is evaluated on every Refresh, before
                    // GetOrInsert runs, even when the key is already cached. A type outside these
                    // three cases keeps whatever sprite the icon already had.
                    this.icon.sprite = ResourceManager.Instance.GetOrInsert<Sprite>(
                        "General.Sandglass",
                        Resources.Load<Sprite>("Textures/General/UI/BoosterBox/sandglass"));
                    break;
                }

                case Booster.Type.Killer:
                {
                    this.icon.sprite = ResourceManager.Instance.GetOrInsert<Sprite>(
                        "General.Killer",
                        Resources.Load<Sprite>("Textures/General/UI/BoosterBox/killer"));
                    break;
                }

                case Booster.Type.Wild:
                {
                    this.icon.sprite = ResourceManager.Instance.GetOrInsert<Sprite>(
                        "General.Wild",
                        Resources.Load<Sprite>("Textures/General/UI/BoosterBox/wild"));
                    break;
                }
            }

            // The key is built from the enum name, for example Killer gives
            // "Boosters.Killer.Name".
            string key = string.Format("Boosters.{0}.Name", this.type.ToString());

            this.title.text = Localization.Get(key);

            int cost = this.boosters.GetCost(this.type);

            // The "0" format prints the price as a whole number, for example 150 shows as "150".
            this.cost.text = cost.ToString("0");

            key = string.Format("Boosters.{0}.Detail", this.type.ToString());

            this.detail.text = Localization.Get(key);

            this.state.text = (exists) ?
                Localization.Get("Boosters.Owned") :
                Localization.Get("Boosters.NotOwned");
        }

		protected override void OnClick()
		{
            base.OnClick();

            // Purchase does the ownership and balance checks itself and refreshes every tile on
            // success.
            this.boosters.Purchase(this.type);

            AudioPlayer.Play("SFX.Click");
		}
	}
}
