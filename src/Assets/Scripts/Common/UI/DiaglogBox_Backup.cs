/*
 * Shows a queue of Dialogue entries one at a time in a panel that slides in and out with iTween.
 * Awake finds the child UI elements and wires the hitbox click to Next. ApplyDialogues fills the
 * queue, slides the panel up and shows the first entry. Each click drops the entry at the head of
 * the queue, and when none remain the panel slides down and onEnded fires once. Eliminate hides
 * the panel and calls Terminate one second later, which fires onTerminated once. Show and Hide
 * stop each other's coroutine and the shared "Alpha" tween, so the most recent call wins.
 */
using B2Engine;
using Oblarel.Triangle.Models;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Transform = UnityEngine.Transform;
using UnityEngine.UI;
using System;

namespace Oblarel.Triangle.Common.UI
{
    public class DiaglogBox_Backup : ViewBackup
    {
        public enum Type
        {
			Polar,
			Confirm
        }

		public Type type;
		public List<Dialogue> dialogues;
        public Dictionary<string, Transform> transforms;
		public Dictionary<string, CanvasGroup> canvasGroups;
		public Image solid;
        public Text narrator;
        public Text message;
        public Button hitbox;
        public Action onEnded;
        public Action onTerminated;

        public void SetNarrator(string _narrator)
        {
            narrator.text = _narrator;
        }

        public void SetMessage(string _message)
        {
            message.text = _message;
            // A null or empty message hides the message object, so the box never shows an empty
            // text area.
            message.gameObject.SetActive(!string.IsNullOrEmpty(_message));
        }

		public void Overwrite (Dialogue _dialogue)
		{
            SetNarrator(_dialogue.Narrator);
			SetMessage (_dialogue.Message);
		}

        protected override void Awake()
        {
            base.Awake();

            dialogues = new List<Dialogue>();

            solid = transform.Find<Image>("Solid");
            narrator = transform.Find<Text>("Mask/Primary/Content/Narrator/Text");
            message = transform.Find<Text>("Mask/Primary/Content/Secondary/Message");
            hitbox = transform.Find<Button>("Mask/Primary/Content/Hitbox");
            // Every click on the hitbox advances the queue through Next.
            hitbox.onClick.AddListener(Next);

            FindTransforms();
            FindCanvasGroups();
        }

        public void ApplyDialogues(List<Dialogue> _dialogues)
        {
            // The caller's entries are copied into a new list, so later changes to the caller's
            // list do not alter the queue. The caller must pass at least one entry, because
            // dialogues[0] is read without a check.
            dialogues.Clear() ;
            dialogues = new List<Dialogue>();
            _dialogues.ForEach((_m) => dialogues.Add(_m));
            Show();

            Overwrite(dialogues[0]);
        }

        protected virtual void FindTransforms()
        {
            transforms = new Dictionary<string, Transform>();
            transforms.Add("Mask", transform.Find("Mask"));
            transforms.Add("Primary", transform.Find("Mask/Primary"));
            transforms.Add("Secondary", transform.Find("Mask/Primary/Secondary"));
        }

		protected virtual void FindCanvasGroups ()
		{
			canvasGroups = new Dictionary<string, CanvasGroup> ();
			canvasGroups.Add ("Primary.Content", transform.Find<CanvasGroup> ("Mask/Primary/Content"));
		}

        void OnButtonClicked()
        {
            Debug.Log("OnButtonClicked");
            Eliminate();
        }

		public override void Initialize ()
		{
			base.Initialize ();
			// The Primary panel starts at y = -480, below its shown position, so the first Show
			// slides it up to y = 0. This uses the transforms dictionary, so Awake must run before
			// Initialize.
			OnTranslate (new Vector2 (0f, -480f));
		}

        public void Show()
        {
            // Stopping by string only affects coroutines that were started by name, which matches
            // StartCoroutine("DoShow").
            StopCoroutine("DoShow");
			StopCoroutine("DoHide");
            StartCoroutine("DoShow");
        }

        private IEnumerator DoShow()
        {
            iTween.StopByName(gameObject, "Alpha");
            AudioPlayer.Play("SFX.PopupExpand");
            // The position is read after the frame ends, so the tween starts from wherever the
            // panel is at that point.
            yield return new WaitForEndOfFrame();
            RectTransform _rect = transforms["Primary"] as RectTransform;
			Vector2 _from = _rect.anchoredPosition;
			Vector2 _to = new Vector2 (_from.x, 0f);
			// Every update, iTween sends OnTranslate an interpolated Vector2 over 0.5 s. The name
			// "Alpha" is what lets StopByName cancel this tween from Show or Hide.
			iTween.ValueTo (gameObject, iTween.Hash ("name", "Alpha", "from", _from, "to", _to, "time", 0.5f, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "OnTranslate"));
        }

        public void Hide()
        {
			StopCoroutine ("DoShow");
            StopCoroutine("DoHide");
			StartCoroutine ("DoHide");
        }

        private IEnumerator DoHide()
        {
			iTween.StopByName (gameObject, "Alpha");
			AudioPlayer.Play("SFX.PopupCollapse");
            yield return new WaitForEndOfFrame();
            RectTransform _rect = transforms["Primary"] as RectTransform;
            Vector2 _from = _rect.anchoredPosition;
            // The target is the panel's own height below its anchor. For example, a panel 480 tall
            // moves from y = 0 to y = -480.
            Vector2 _to = new Vector2(_from.x, -_rect.sizeDelta.y);
			iTween.ValueTo (gameObject, iTween.Hash ("name", "Alpha", "from", _from, "to", _to, "time", 0.5f, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "OnTranslate"));
        }

		private void OnTranslate (Vector2 _value)
		{
			RectTransform rectTransform = transforms ["Primary"] as RectTransform;
			rectTransform.anchoredPosition = _value;
		}

		public void Next()
		{
            // Once the queue is empty, extra clicks are ignored.
            if(dialogues.Count == 0)
            {
                return;
            }

            // The head of the list is always the entry on screen, so removing it moves on to the
            // next one.
            dialogues.RemoveAt(0);

            if (dialogues.Count > 0)
			{
				Show();

				Overwrite (dialogues [0]);
			} 
			else
			{
				Hide();
                if(onEnded != null)
                {
                    onEnded();
                    // The callback is cleared after it runs, so it fires once per sequence and
                    // must be assigned again for the next one.
                    onEnded = null;
                }
            }
        }

		public override void Eliminate ()
		{
            Hide();
            // A one-second delay gives the 0.5 s hide tween time to finish before termination.
            Invoke("Terminate", 1.0f);
        }

        public override void Terminate()
        {
            if (onTerminated != null)
            {
                onTerminated();
                // Like onEnded, this callback is cleared so it runs only once.
                onTerminated = null;
            }

            base.Terminate();
        }
    }
}
