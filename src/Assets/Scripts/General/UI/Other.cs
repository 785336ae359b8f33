using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using B2Engine;

using Oblarel.Triangle.Common.UI;
using Oblarel.Triangle.Net;
using Oblarel.Triangle.Models;

namespace Oblarel.Triangle.General.UI
{
	/// <summary>
	/// <c>Other</c> Menu of further options on the home screen
	/// </summary>
	public class Other : ViewBackup
	{
		/// <summary>
		/// UI Elements
		/// </summary>
		public Dictionary<string, Button> buttons;

		/// <summary>
		/// DataTransfer sends this as the account number. Awake resets it to empty.
		/// </summary>
		private string m_AccountNumber;

		/// <summary>
		/// Wrapper for the parent Complex
		/// </summary>
		public Complex complex {
			get {
				// This is null when the parent is not a Complex, and then program and home throw
				// NullReferenceException.
				return parent as Complex;
			}
		}

		/// <summary>
		/// Wrapper for the Program
		/// </summary>
		public Program program {
			get {
				return complex.program;
			}
		}

		/// <summary>
		/// Wrapper for the Home element
		/// </summary>
		public Home home {
			get {
				// This is null when the element stored under "Home" is not a Home, so every
				// redirect and popup in this class depends on that entry.
				return program.elements["Home"] as Home;
			}
		}

		/// <summary>
		/// This function is called when the script instance is being loaded.
		/// </summary>
		protected override void Awake()
		{
			// Invoke super
			base.Awake();

			// Initialize
			buttons = new Dictionary<string, Button>();

			// Range 1A
			Button _button = transform.Find<Button>("About");
			// Each button is found by its child name, and the same string is used as the
			// dictionary key. Add throws on a duplicate key.
			_button.onClick.AddListener(()=>{
				OnAboutClicked();
			});
			buttons.Add("About", _button);

			// Range 1B
			_button = transform.Find<Button>("Settings");
			_button.onClick.AddListener(()=>{
				OnSettingsClicked();
			});
			buttons.Add("Settings", _button);

			// Range 2A
			_button = transform.Find<Button>("Rename");
			_button.onClick.AddListener(()=>{
				OnRenameClicked();
			});
			buttons.Add("Rename", _button);

			// Range 2B
			_button = transform.Find<Button>("Transfer");
			_button.onClick.AddListener(()=>{
				OnTransferClicked();
			});
			buttons.Add("Transfer", _button);

			// Range 3A
			_button = transform.Find<Button>("Tutorial");
			_button.onClick.AddListener(()=>{
				OnTutorialClicked();
			});
			buttons.Add("Tutorial", _button);

			// The localization key comes from the GameObject name, not the dictionary key. For
			// example, the child "About" reads "Home.About". targetGraphic must be a Text, or the
			// cast yields null and setting text throws.
			foreach(Button _b in buttons.Values) {
				var _key = string.Format("Home.{0}", _b.name);
				(_b.targetGraphic as Text).text = Localization.Get( _key );
			}

			m_AccountNumber = string.Empty;
		}

		#region

		/// <summary>
		/// Event handler when the About button was clicked
		/// </summary>
		private void OnAboutClicked()
		{
			string _message = string.Format("OnAboutClicked ({0})", name);
			Debug.Log(_message);
			home.Redirect(Subsite.About);
			AudioPlayer.Play("SFX.Click");
		}

		/// <summary>
		/// Event handler when the Settings button was clicked
		/// </summary>
		private void OnSettingsClicked()
		{
			string _message = string.Format("OnSettingsClicked ({0})", name);
			Debug.Log(_message);
			home.Redirect(Subsite.Settings);
			AudioPlayer.Play("SFX.Click");
		}

		/// <summary>
		/// Event handler when the Rename button was clicked
		/// </summary>
		private void OnRenameClicked()
		{
			string _message = string.Format("OnRenameClicked ({0})", name);
			Debug.Log(_message);
			AskForRename();
			AudioPlayer.Play("SFX.Click");
		}

		/// <summary>
		/// Function to ask if user wants to change his or her name.
		/// </summary>
		private void AskForRename() {
			// Generate an InputBox
			var _inputBox = home.AddChild<InputBox>("InputBox", Resources.Load("Layouts/Common/inputBox"));
			// A Polar box has affirmative and negative buttons. Only affirmative gets a listener
			// here.
			_inputBox.type = PopupBox.Type.Polar;
			_inputBox.Initialize();
			_inputBox.SetSubject(Localization.Get("Profile.Rename.Subject"));
			_inputBox.SetMessage( Localization.Get("Profile.Rename.Message") );
			_inputBox.inputField.contentType = InputField.ContentType.Name;
			// The name is limited to 8 characters of Name content type.
			_inputBox.inputField.characterLimit = 8;
			_inputBox.affirmative.onClick.AddListener(()=>{
				// The name is stored before the request so that Rename, and any retry from the
				// error popup, rereads the same value.
				PlayerPrefs.SetString("Username", _inputBox.inputField.text);
				Rename();
			});
		}

		/// <summary>
		/// Function to rename user
		/// </summary>
		private void Rename() {
			// If the key is missing, PlayerPrefs.GetString returns an empty string, and that empty
			// name is sent.
			var _name = PlayerPrefs.GetString("Username");
			UserData _data = new UserData();
			_data.username = _name;
			LoadingBox _loadingBox = LoadingBox.Create();
			// Passing false keeps the box's local layout instead of preserving its world position
			// under the canvas.
			_loadingBox.transform.SetParent(Program.GetCanvas(RenderMode.ScreenSpaceCamera).transform, false);
			_loadingBox.SetProcess( Localization.Get("Connection.Request") );
			_loadingBox.SetMessage( string.Empty );
			WebClient.Instance.UpdateAccount(_data, (_u)=>{
				// In both callbacks the loading box is removed before the result is handled.
				_loadingBox.Eliminate();
				OnRenameSucceed(_u);
			}, (_e)=>{
				_loadingBox.Eliminate();
				OnRenameErrored(_e);
			});
		}

		/// <summary>
		/// When web client has succeeded to rename
		/// </summary>
		private void OnRenameSucceed(UserData _userData) {
			Debug.Log("Rename Succeed.");
			// Remove Player Preferences
			PlayerPrefs.DeleteKey("Username");
		}

		/// <summary>
		/// When web client has failed to rename
		/// </summary>
		private void OnRenameErrored(string _error) {
			Debug.Log("Rename Errored.");
			var _popupBox = home.AddChild<PopupBox>(Resources.Load("Layouts/Common/popupBox"));
			_popupBox.type = PopupBox.Type.Polar;
			_popupBox.Initialize();
			// Affirmative retries the whole request with the stored name. Each retry creates a
			// fresh loading box and, on another failure, another popup.
			_popupBox.affirmative.onClick.AddListener(Rename);
			_popupBox.SetSubject( Localization.Get("Connection.Error.Subject") );
			// The localized message is a format string whose {0} receives the error text.
			var _message = string.Format(Localization.Get("Connection.Error.Message"), _error);
			_popupBox.SetMessage( _message );
		}

		/// <summary>
		/// Event handler when the Transfer button was clicked
		/// </summary>
		private void OnTransferClicked()
		{
			string _message = string.Format("OnTransferClicked ({0})", name);
			Debug.Log(_message);
			AudioPlayer.Play("SFX.Click");
			DisplayTransferQuery();
		}

		/// <summary>
		/// Event handler when the Tutorial button was clicked
		/// </summary>
		private void OnTutorialClicked()
		{
			string _message = string.Format("OnTutorialClicked ({0})", name);
			Debug.Log(_message);
			home.Redirect(Subsite.Tutorial);
			AudioPlayer.Play("SFX.Click");
		}

		/// <summary>
		/// Function to ask if user wants to transfer his or her data.
		/// </summary>
		private void DisplayTransferQuery() {
			var _popupBox = home.AddChild<PopupBox>("PopupBox", Resources.Load("Layouts/Common/popupBox"));
			_popupBox.type = PopupBox.Type.Polar;
			_popupBox.Initialize();
			_popupBox.SetSubject( Localization.Get("Profile.AskForDataTransfer.Subject") );
			_popupBox.SetMessage( Localization.Get("Profile.AskForDataTransfer.Message") );
			// Only affirmative starts the request. Any other choice just leaves the popup's own
			// behaviour.
			_popupBox.affirmative.onClick.AddListener(GetTransferPassword);
		}

		/// <summary>
		/// Function to request account number and password.
		/// </summary>
		private void GetTransferPassword() {
			LoadingBox _loadingBox = LoadingBox.Create();
			_loadingBox.transform.SetParent(Program.GetCanvas(RenderMode.ScreenSpaceCamera).transform, false);
			_loadingBox.SetProcess( Localization.Get("Connection.Request") );
			_loadingBox.SetMessage( string.Empty );

			WebClient.Instance.GetTransferPassword((_password)=>{
				// Unlike the other callbacks, the dialog is added before the loading box is
				// removed.
				DisplayTransferInfoDialog(_password.accountNo, _password.password);
				_loadingBox.Eliminate();
			}, (_e)=>{
				_loadingBox.Eliminate();
				DisplayTransferError();
			});
		}

		/// <summary>
		/// Function to display account number and password.
		/// </summary>
		private void DisplayTransferInfoDialog(string _accountNo, string _password) {
			var _form = home.AddChild<Form>(Resources.Load("Layouts/Common/form"));
			// Confirm type, since the dialog only shows data. The fields are read-only so the
			// values can be seen and copied but not edited.
			_form.type = PopupBox.Type.Confirm;
			_form.Initialize();
			_form.SetSubject( Localization.Get("Profile.DataTransfer.Subject") );
			_form.SetMessage( Localization.Get("Profile.DataTransfer.Output.Message") );
			var _formField = _form.AddField("ID", Localization.Get("Profile.DataTransfer.ID"));
			_formField.inputField.text = _accountNo;
			_formField.inputField.readOnly = true;
			_formField = _form.AddField("Password", Localization.Get("Profile.DataTransfer.Password"));
			_formField.inputField.text = _password;
			_formField.inputField.readOnly = true;
		}

		/// <summary>
		/// Function to tranfer another device's data based on account id and password.
		/// </summary>
		private void DataTransfer(string _password) {
			LoadingBox _loadingBox = LoadingBox.Create();
			_loadingBox.transform.SetParent(Program.GetCanvas(RenderMode.ScreenSpaceCamera).transform, false);
			_loadingBox.SetProcess( Localization.Get("Connection.Request") );
			_loadingBox.SetMessage( string.Empty );
			// On success the program restarts instead of showing a popup. On failure the generic
			// transfer error is shown.
			WebClient.Instance.TransferData(m_AccountNumber, _password, ()=>{
				_loadingBox.Eliminate();
				Program.Instance.Restart();
			}, (_e)=>{
				_loadingBox.Eliminate();
				DisplayTransferError();
			});
		}

		/// <summary>
		/// Function to display success message.
		/// </summary>
		private void DisplayTransferSuccess() {
			var _popupBox = home.AddChild<PopupBox>("PopupBox", Resources.Load("Layouts/Common/popupBox"));
			_popupBox.type = PopupBox.Type.Confirm;
			_popupBox.Initialize();
			_popupBox.SetSubject( Localization.Get("Profile.DataTransfer.Subject") );
			_popupBox.SetMessage( Localization.Get("Profile.DataTransfer.Success.Message") );
		}

		/// <summary>
		/// Function to display error message.
		/// </summary>
		private void DisplayTransferError() {
			var _popupBox = home.AddChild<PopupBox>("PopupBox", Resources.Load("Layouts/Common/popupBox"));
			_popupBox.type = PopupBox.Type.Confirm;
			_popupBox.Initialize();
			_popupBox.SetSubject( Localization.Get("Profile.DataTransfer.Subject") );
			_popupBox.SetMessage( Localization.Get("Profile.DataTransfer.Error.Message") );
		}
		#endregion

		/// <summary>
		/// Animate out the current element
		/// </summary>
		public override void Eliminate()
		{
			base.Eliminate();
		}

		/// <summary>
		/// Eliminate the current element out of Unity
		/// </summary>
		public override void Terminate()
		{
			base.Terminate();
		}

		#region Proxies

		/// <summary>
		/// These are parameterless forwarders to the click handlers.
		/// </summary>
		private void AboutProxy() { OnAboutClicked(); }
		private void SettingsProxy() { OnSettingsClicked(); }
		private void RenameProxy() { OnRenameClicked(); }
		private void TransferProxy() { OnTransferClicked(); }
		private void TutorialProxy() { OnTutorialClicked(); }
		#endregion
	}
}
