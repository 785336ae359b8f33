/*
 * Shows one achievement as a clickable row and lets it be pooled. Awake caches the row's child
 * images and texts, Overwrite fills them from a model and sets the highlight from its status, and
 * Recycle and Reuse move the row out of and back into use. Awake must run before any property or
 * Overwrite, because every accessor reads the cached dictionary.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Globalization;
using B2Engine;
using Models = Oblarel.Triangle.Models;
namespace Oblarel.Triangle.General.UI
{
	public class TrialBox : Button
	{
		private Dictionary<string, Component> _components;
		/// <summary>
		/// True only between Recycle and Reuse; the owning list looks for a box with this flag
		/// before cloning a new one.
		/// </summary>
		private bool _reusable;
		public Image Background
		{
			get
			{
				return _components["Background@Image"] as Image;
			}
		}
		public Text Subject
		{
			get
			{
				return _components["Subject@Text"] as Text;
			}
		}
		public Text CurrentValue
		{
			get
			{
				return _components["Current@Text"] as Text;
			}
		}
		public Text TargetValue
		{
			get
			{
				return _components["Target@Text"] as Text;
			}
		}
		public bool IsReusable
		{
			get
			{
				return _reusable;
			}
		}
		public void Overwrite(Models.Achievement model)
		{
			Subject.text = model.Name;
			// Shows the live score for this achievement's type; the switch below replaces it with
			// the target once the trial is accomplished or rewarded.
			CurrentValue.text = ConvertToShortFormat(Scorekeeper.GetPoint(model.Type));
			TargetValue.text = ConvertToShortFormat(model.TargetValue);
			(_components["Reward.Quantity@Text"] as Text).text = ConvertToShortFormat(model.Reward.quantity);
			switch(model.Status)
			{
				case Trial.Status.Accomplished:
					CurrentValue.text = TargetValue.text;
					Highlight();
					break;
				case Trial.Status.Rewarded:
					CurrentValue.text = TargetValue.text;
					DeHighlight();
					break;
				default:
					DeHighlight();
					break;
			}
		}
		/// <summary>
		/// The trailing commas in each pattern divide by 1000 per comma and round the result.
		/// 1,234,567 gives "1M", 12,345 gives "12K" and 999 gives "999". 999,999 gives "1,000K"
		/// because it rounds up within the K branch. Negative values fall through to the plain
		/// branch.
		/// </summary>
		public string ConvertToShortFormat(int value)
		{
			if(value >= 1000000)
			{
				return value.ToString("#,##0,,M", CultureInfo.InvariantCulture);
			}
			else if(value >= 1000)
			{
				return value.ToString("#,##0,K", CultureInfo.InvariantCulture);
			}
			else
			{
				return value.ToString("#,0", CultureInfo.InvariantCulture);
			}
		}
		private void Awake()
		{
			_components = new Dictionary<string, Component>();
			_components.Add("Root@RectTransform", gameObject.GetComponent<RectTransform>());
			_components.Add("Root@CanvasGroup", gameObject.GetComponent<CanvasGroup>());
			_components.Add("Background@Image", transform.Find("Background").GetComponent<Image>());
			_components.Add("Subject@Text", transform.Find("Subject").GetComponent<Text>());
			_components.Add("Current@Text", transform.Find<Text>("Current"));
			_components.Add("Target@Text", transform.Find<Text>("Target"));
			_components.Add("Reward.Icon@Image", transform.Find<Image>("Reward/Icon"));
			_components.Add("Reward.Quantity@Text", transform.Find<Text>("Reward/Quantity"));
			// Button state tints are applied to the background image rather than to the root.
			targetGraphic = _components["Background@Image"] as Image;
		}
		[ContextMenu("Highlight")]
		public void Highlight()
		{
			Background.color = new Color32(60, 220, 220, 128);
			// ColorBlock is a struct, so it is copied, changed and assigned back; assigning
			// colors.normalColor directly would not compile.
			ColorBlock colorBlock = colors;
			colorBlock.normalColor = new Color32(255, 255, 255, 255);
			colors = colorBlock;
		}
		[ContextMenu("DeHighlight")]
		public void DeHighlight()
		{
			Background.color = new Color32(255, 255, 255, 128);
			ColorBlock colorBlock = colors;
			colorBlock.normalColor = new Color32(255, 255, 255, 0);
			colors = colorBlock;
		}
		public void Recycle()
		{
			gameObject.SetActive(false);
			_reusable = true;
			// Dropping the listeners keeps a reused box from also running the previous
			// achievement's click handler.
			onClick.RemoveAllListeners();
		}
		public void Reuse()
		{
			gameObject.SetActive(true);
			_reusable = false;
		}
	}
}
