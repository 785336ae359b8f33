/*
 * Shows a localized prompt with English and Chinese buttons. A click stores that language in
 * Preferences, clears the first-play flag, restarts the parent Program and plays a click sound.
 */
using UnityEngine;
using UnityEngine.UI;
using B2Engine;
using B2Engine.UI;

namespace Oblarel.Triangle.General.UI
{
	/// <summary>
	/// 語系選擇。
	/// </summary>
	public class LanguageSelection : ViewBackup
	{
		/// <summary>
		/// 父層。
		/// </summary>
		/// <value>
		/// The program.
		/// </value>
		public Program program
		{
			// The as cast yields null whenever the parent is anything other than a Program.
			get { return this.parent as Program; }
		}

		protected override void Awake()
		{
			base.Awake();
			// Listeners are attached in Awake, which runs once per instance, so each button gets
			// one handler; calling FindButtons again would stack duplicates.
			this.FindButtons();
			// 抓取元件並設定訊息。
			this.transform.Find<Text>("Message").text = Localization.Get("Language.Selection.Message");
		}

		/// <summary>
		/// 抓取按鈕。
		/// </summary>
		private void FindButtons()
		{
			// 抓取並設定「英文」。
			Button _englishButton = this.transform.Find<Button>("Languages/English");
			_englishButton.onClick.AddListener(() => this.OnClicked(Language.English));
			// 抓取並設定「中文」。
			Button _chineseButton = this.transform.Find<Button>("Languages/Chinese");
			_chineseButton.onClick.AddListener(() => this.OnClicked(Language.Chinese));
		}

		/// <summary>
		/// 選擇了語言。
		/// </summary>
		private void OnClicked(Language _language)
		{
			// 設定語言旗標，並保存至檔案。
			Debug.LogFormat("[LanguageSelection] {0}", _language);
			// The flag is written as 0 in PlayerPrefs, separately from the Preferences file saved
			// below.
			PlayerPrefs.SetInt("IsFirstPlay", 0);
			// Stored as the enum's integer; Loudspeaker casts it back to Language to pick its feed
			// language.
			Preferences.Instance.language = (int)_language;
			Preferences.Instance.Save();
			// Abort當前進度，並回到首頁。
			this.program.Restart();
			// 發出音效。
			AudioPlayer.Play("SFX.Click");
		}

		/// <summary>
		/// Left empty so the base initialization is skipped.
		/// </summary>
		public override void Initialize()
		{
			// 略過內層動作。
		}
	}
}
