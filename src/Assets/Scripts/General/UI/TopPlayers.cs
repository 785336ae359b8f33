/*
 * Runs the leaderboard screen, which shows a list of top players and a list of players ranked near
 * the current player for one of three periods. Awake looks up the child widgets, sets the
 * localized labels, and wires the four buttons. Initialize builds pools of hidden rank rows, fades
 * the screen in, and selects the All period. Each period change hides every row and sends two GET
 * requests; their callbacks fill the pooled rows by index, and a failed request opens a retry
 * popup. The shared period field decides which requests Refresh and those retry buttons send.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using B2Engine;
using UnityEngine.UI;
using SimpleJSON;

using Oblarel.Triangle.Common.UI;
using Oblarel.Triangle.Net;

namespace Oblarel.Triangle.General.UI
{
    public class TopPlayers : ViewBackup
    {
        /// <summary>
        /// Keyed "TopUsers" and "NearbyUsers"; CreateRankBoxes takes each list's content transform
        /// from here as the parent for its rows.
        /// </summary>
        public Dictionary<string, ScrollRect> scrollRects;
        /// <summary>
        /// Keyed "Back", "All", "Weekly" and "Daily". OnPeriodSelected casts the three category
        /// entries to TextualButton, and the slide tweens move the "Back" entry.
        /// </summary>
        public Dictionary<string, Button> buttons;
        /// <summary>
        /// Keyed "Top" (50 rows) and "Nearby" (101 rows). Awake leaves it empty and CreateRankBoxes
        /// fills it, so DisableAll and the success callbacks throw KeyNotFoundException if they run
        /// before Initialize.
        /// </summary>
        public Dictionary<string, RankBox[]> rankBoxes;

        public CanvasGroup canvasGroup;
        public Image background;
        public Text score;
        public Text rank;


        /// <summary>
        /// The selected period. Refresh reads it, and so do the retry buttons, which read it when
        /// clicked rather than when the request failed.
        /// </summary>
        public Period period;

        public TopPlayers()
        {
        }

        /// <summary>
        /// Null when the parent is not a Home, so the error popups and Eliminate would then throw.
        /// </summary>
        public Home home { get { return parent as Home; } }

        protected override void Awake()
        {
            base.Awake();

            // Only the container is created here; CreateRankBoxes adds the "Top" and "Nearby" row
            // pools during Initialize.
            rankBoxes = new Dictionary<string, RankBox[]>();

            canvasGroup = transform.GetComponent<CanvasGroup>();
            background = transform.Find<Image>("Background");

            score = transform.Find<Text>("CurrentScore/Value");
            rank = transform.Find<Text>("CurrentRank/Value");

            FindScrollRects();
            FindButtons();

            transform.Find<Text>("Back/Label").text = Localization.Get("Common.Back");

            transform.Find<Text>("Categories/All/Text").text = Localization.Get("Common.All");
            transform.Find<Text>("Categories/Weekly/Text").text = Localization.Get("Common.Weekly");
            transform.Find<Text>("Categories/Daily/Text").text = Localization.Get("Common.Daily");

            transform.Find<Text>("CurrentScore/Subject").text = Localization.Get("TopPlayers.CurrentScore");
            transform.Find<Text>("CurrentRank/Subject").text = Localization.Get("TopPlayers.CurrentRank");
        }

        private void FindScrollRects()
        {
            scrollRects = new Dictionary<string, ScrollRect>();

            ScrollRect c = transform.Find<ScrollRect>("TopUsers");
            scrollRects.Add("TopUsers", c);

            c = transform.Find<ScrollRect>("NearbyUsers");
            scrollRects.Add("NearbyUsers", c);
        }

        private void FindButtons()
        {
            buttons = new Dictionary<string, Button>();

            Button b = transform.Find<Button>("Back");
            b.onClick.AddListener(OnBackClicked);
            buttons.Add("Back", b);

            b = transform.Find<Button>("Categories/All");
            b.onClick.AddListener(OnAllClicked);
            buttons.Add("All", b);

            b = transform.Find<Button>("Categories/Weekly");
            b.onClick.AddListener(OnWeeklyClicked);
            buttons.Add("Weekly", b);

            b = transform.Find<Button>("Categories/Daily");
            b.onClick.AddListener(OnDailyClicked);
            buttons.Add("Daily", b);
        }



        private void OnBackClicked()
        {
            string log = string.Format("OnBackClicked ({0})", name);
            Debug.Log(log);

            AudioPlayer.Play("SFX.Click");

            // Eliminate fades the screen out, hands control back to home and destroys this view
            // later.
            Eliminate();
        }

        private void OnAllClicked()
        {
            string log = string.Format("OnAllClicked ({0})", name);
            Debug.Log(log);

            // Recolors the category labels and stores the period, which the Refresh below reads to
            // choose its requests.
            OnPeriodSelected(Period.All);

            Refresh();

            AudioPlayer.Play("SFX.Click");
        }

        private void OnWeeklyClicked()
        {
            string log = string.Format("OnWeeklyClicked ({0})", name);
            Debug.Log(log);

            OnPeriodSelected(Period.Weekly);

            Refresh();

            AudioPlayer.Play("SFX.Click");
        }

        private void OnDailyClicked()
        {
            string log = string.Format("OnDailyClicked ({0})", name);
            Debug.Log(log);

            OnPeriodSelected(Period.Daily);

            Refresh();

            AudioPlayer.Play("SFX.Click");
        }

        private void OnPeriodSelected(Period _period)
        {
            period = _period;

            // The selected category's label turns orange and the other two turn grey.
            Color32 colorNormal = new Color32(128, 128, 128, 255);
            Color32 colorEnabled = new Color32(255, 128, 0, 255);

            ((buttons["All"] as TextualButton).text).color = (_period == Period.All) ? colorEnabled : colorNormal;

            ((buttons["Weekly"] as TextualButton).text).color = (_period == Period.Weekly) ? colorEnabled : colorNormal;
            ((buttons["Daily"] as TextualButton).text).color = (_period == Period.Daily) ? colorEnabled : colorNormal;
        }



        /// <summary>
        /// Hides every pooled row, so rows left from an earlier period stay hidden when the new
        /// response has fewer entries.
        /// </summary>
        private void DisableAll()
        {
            for (int i = 0; i < rankBoxes["Top"].Length; i++)
            {
                RankBox b = rankBoxes["Top"][i];
                b.gameObject.SetActive(false);
            }

            for (int i = 0; i < rankBoxes["Nearby"].Length; i++)
            {
                RankBox b = rankBoxes["Nearby"][i];
                b.gameObject.SetActive(false);
            }
        }

        private void Refresh()
        {
            DisableAll();

            // Each request has its own success and error callbacks, so the top and nearby lists
            // fill or fail on their own.
            switch (period)
            {
                case Period.All:
                    WebClient.Instance.GET(WebRequest.Type.Leaderboard_TimeAttack_Top_All, OnReceiveTopUsersSucceed, OnReceiveTopUsersErrored);
                    WebClient.Instance.GET(WebRequest.Type.Leaderboard_TimeAttack_Nearby_All, OnReceiveNearbyUsersSucceed, OnReceiveNearbyUsersErrored);
                    break;

                case Period.Weekly:
                    WebClient.Instance.GET(WebRequest.Type.Leaderboard_TimeAttack_Top_Weekly, OnReceiveTopUsersSucceed, OnReceiveTopUsersErrored);
                    WebClient.Instance.GET(WebRequest.Type.Leaderboard_TimeAttack_Nearby_Weekly, OnReceiveNearbyUsersSucceed, OnReceiveNearbyUsersErrored);
                    break;

                case Period.Daily:
                    WebClient.Instance.GET(WebRequest.Type.Leaderboard_TimeAttack_Top_Daily, OnReceiveTopUsersSucceed, OnReceiveTopUsersErrored);
                    WebClient.Instance.GET(WebRequest.Type.Leaderboard_TimeAttack_Nearby_Daily, OnReceiveNearbyUsersSucceed, OnReceiveNearbyUsersErrored);
                    break;
            }
        }

        public override void Initialize()
        {
            base.Initialize();

            CreateRankBoxes();

            // Sets alpha to 0 first, so the fade started by Show runs from fully transparent to
            // opaque.
            OnFade(0);
            Show();

            // Loads the All period on open, colors its label, and sends the first pair of
            // requests.
            OnAllClicked();
        }





        #region Requests

        private void OnReceiveTopUsersSucceed(string response)
        {
            Debug.Log("[TopPlayers] Top Users Received.");
            Debug.Log(response);

            JSONNode node = JSON.Parse(response);
            JSONArray array = node.AsArray;

            // Entry i fills pooled row i, so the first entry lands in the first row regardless of
            // the rank it carries. The pool has 50 rows, so that is the most this list can show.
            for (int i = 0; i < array.Count; i++)
            {
                UserData u = new UserData();
                u.FromJsonOverwrite(array[i]);

                RankBox r = rankBoxes["Top"][i];

                r.SetRank(u.rank);
                r.SetUsername(u.username);
                r.SetValue(u.point);

                // The player's own row is highlighted. Every other row is dehighlighted
                // explicitly, because rows are reused and may still carry a highlight from an
                // earlier response.
                if (u.uniqueId == WebClient.UniqueId)
                {
                    r.Highlight();
                }
                else
                {
                    r.Dehighlight();
                }

                r.gameObject.SetActive(true);
            }
        }

        private void OnReceiveTopUsersErrored(string error)
        {
            // The popup is added under home, not under this view, so it stays outside this
            // screen's fade.
            PopupBox popup = home.AddChild<PopupBox>(Resources.Load("Layouts/Common/popupBox"));
            popup.type = PopupBox.Type.Polar;
            popup.Initialize();
            // Retry resends only the top request for the current period, with the same callbacks,
            // so another failure opens another popup.
            popup.affirmative.onClick.AddListener(() =>
            {
                switch (period)
                {
                    case Period.All:
                        WebClient.Instance.GET(WebRequest.Type.Leaderboard_TimeAttack_Top_All, OnReceiveTopUsersSucceed, OnReceiveTopUsersErrored);
                        break;

                    case Period.Weekly:
                        WebClient.Instance.GET(WebRequest.Type.Leaderboard_TimeAttack_Top_Weekly, OnReceiveTopUsersSucceed, OnReceiveTopUsersErrored);
                        break;

                    case Period.Daily:
                        WebClient.Instance.GET(WebRequest.Type.Leaderboard_TimeAttack_Top_Daily, OnReceiveTopUsersSucceed, OnReceiveTopUsersErrored);
                        break;
                }
            });
            popup.SetSubject("Connection - Error");
            popup.SetMessage("Retry?");
        }

        private void OnReceiveNearbyUsersSucceed(string response)
        {
            Debug.Log("[TopPlayers] Nearby Users Received.");
            Debug.Log(response);

            JSONNode node = JSON.Parse(response);
            JSONArray array = node.AsArray;

            // Tracks whether the player appears in the nearby list. Only then are the score and
            // rank labels filled from that entry.
            bool selfFound = false;
            for (int i = 0; i < array.Count; i++)
            {
                UserData u = new UserData();
                u.FromJsonOverwrite(array[i]);

                // Same index-to-row mapping as the top list, but this pool holds 101 rows.
                RankBox r = rankBoxes["Nearby"][i];

                r.SetRank(u.rank);
                r.SetUsername(u.username);
                r.SetValue(u.point);

                if (u.uniqueId == WebClient.UniqueId)
                {
                    selfFound = true;

                    // The format "0" prints whole numbers, so a point value of 1234 shows as
                    // "1234".
                    score.text = u.point.ToString("0");
                    rank.text = u.rank.ToString("0");
                    r.Highlight();
                }
                else
                {
                    r.Dehighlight();
                }

                r.gameObject.SetActive(true);
            }

            // With no matching entry, for example an empty array, both labels show "-". Without
            // this they would keep values from the previous period.
            if (!selfFound)
            {
                score.text = "-";
                rank.text = "-";
            }
        }

        private void OnReceiveNearbyUsersErrored(string _error)
        {
            PopupBox popup = home.AddChild<PopupBox>(Resources.Load("Layouts/Common/popupBox"));
            popup.type = PopupBox.Type.Polar;
            popup.Initialize();
            popup.affirmative.onClick.AddListener(() =>
            {
                switch (period)
                {
                    case Period.All:
                        WebClient.Instance.GET(WebRequest.Type.Leaderboard_TimeAttack_Nearby_All, OnReceiveNearbyUsersSucceed, OnReceiveNearbyUsersErrored);
                        break;

                    case Period.Weekly:
                        WebClient.Instance.GET(WebRequest.Type.Leaderboard_TimeAttack_Nearby_Weekly, OnReceiveNearbyUsersSucceed, OnReceiveNearbyUsersErrored);
                        break;

                    case Period.Daily:
                        WebClient.Instance.GET(WebRequest.Type.Leaderboard_TimeAttack_Nearby_Daily, OnReceiveNearbyUsersSucceed, OnReceiveNearbyUsersErrored);
                        break;
                }
            });
            popup.SetSubject("Connection - Error");
            // Unlike the top-list popup, this message includes the error text passed to the
            // callback.
            string message = string.Format("Receive Nearby Users Failed. Retry?\n\n({0})", _error);
            popup.SetMessage(message);
        }

        #endregion


        /// <summary>
        /// Waits until the end of the current frame, then activates the given row.
        /// </summary>
        private IEnumerator WaitAndActivateRankBox(RankBox _rankBox)
        {
            yield return new WaitForEndOfFrame();
            _rankBox.gameObject.SetActive(true);
        }

        private void CreateRankBoxes()
        {
            Transform c = null;

            RankBox[] rs;

            // The top-list rows are parented to the TopUsers scroll content, in creation order.
            c = scrollRects["TopUsers"].content;
            rs = new RankBox[50];
            rankBoxes.Add("Top", rs);
            for (int i = 0; i < rs.Length; i++)
            {
                RankBox r = CreateRankBox();
                r.transform.SetParent(c);

                rs[i] = r;
            }

            c = scrollRects["NearbyUsers"].content;
            // The nearby-list rows are parented to the NearbyUsers scroll content.
            rs = new RankBox[101];
            rankBoxes.Add("Nearby", rs);
            for (int i = 0; i < rs.Length; i++)
            {
                RankBox r = CreateRankBox();
                r.transform.SetParent(c);

                rs[i] = r;
            }
        }

        private RankBox CreateRankBox()
        {
            // Each row is loaded from the rankBox layout, initialized, and hidden until a response
            // activates it. It is created as a child of this view and then moved into the scroll
            // content by the caller.
            RankBox r = AddChild<RankBox>(Resources.Load("Layouts/General/rankBox"));
            r.Initialize();
            r.gameObject.SetActive(false);

            return r;
        }

        public void Show()
        {
            // Both coroutines are stopped by name first, so a fade-in and a fade-out never run at
            // the same time.
            StopCoroutine("Showing");
            StopCoroutine("Hiding");
            StartCoroutine("Showing");
        }

        IEnumerator Showing()
        {
            // Stops any running tweens named "Alpha" and "Back.Slide"; new tweens with the same
            // names start one frame later.
            iTween.StopByName(gameObject, "Alpha");
            iTween.StopByName(gameObject, "Back.Slide");

            yield return null;

            // Starts from the current alpha, so an interrupted fade-out at 0.4 reverses from there
            // and reaches 1 after 0.5 s.
            iTween.ValueTo(gameObject, iTween.Hash(
                "name", "Alpha",
                "from", this.canvasGroup.alpha,
                "to", 1f,
                "time", 0.5f,
                "easetype", iTween.EaseType.linear,
                "onupdate", "OnFade"));

            // Slides the Back button horizontally to x = 0 and keeps its y.
            RectTransform _rect = buttons["Back"].transform as RectTransform;
            Vector2 _from = _rect.anchoredPosition;
            Vector2 _to = new Vector2(0f, _from.y);
            iTween.ValueTo(gameObject, iTween.Hash(
                "name", "Back.Slide",
                "from", _from,
                "to", _to,
                "time", 0.5f,
                "easetype", iTween.EaseType.easeOutQuad,
                "onupdate", "OnBackSlide"));
        }

        public void Hide()
        {
            StopCoroutine("Showing");
            StopCoroutine("Hiding");
            StartCoroutine("Hiding");
        }

        /// <summary>
        /// Mirrors Showing: the alpha goes to 0 and the Back button slides to x = -512 over 0.5 s.
        /// </summary>
        IEnumerator Hiding()
        {
            iTween.StopByName(gameObject, "Alpha");
            iTween.StopByName(gameObject, "Back.Slide");

            yield return null;

            iTween.ValueTo(gameObject, iTween.Hash(
                "name", "Alpha",
                "from", this.canvasGroup.alpha,
                "to", 0f,
                "time", 0.5f,
                "easetype", iTween.EaseType.linear,
                "onupdate", "OnFade"));

            RectTransform _rect = buttons["Back"].transform as RectTransform;
            Vector2 _from = _rect.anchoredPosition;
            Vector2 _to = new Vector2(-512, _from.y);
            iTween.ValueTo(gameObject, iTween.Hash(
                "name", "Back.Slide",
                "from", _from,
                "to", _to,
                "time", 0.5f,
                "easetype", iTween.EaseType.easeOutQuad,
                "onupdate", "OnBackSlide"));
        }

        /// <summary>
        /// iTween calls this through the "onupdate" name given in Showing and Hiding, so renaming
        /// it breaks the fade without an error.
        /// </summary>
        void OnFade(float _value)
        {
            this.canvasGroup.alpha = _value;
        }

        /// <summary>
        /// The tweens call this by name every frame with the interpolated position of the Back
        /// button.
        /// </summary>
        void OnBackSlide(Vector2 _value)
        {
            RectTransform _rect = buttons["Back"].transform as RectTransform;
            _rect.anchoredPosition = _value;
        }

        public override void Eliminate()
        {
            Hide();
            home.Return();

            // Waits one second, which is longer than the 0.5 s fade-out, before calling Terminate
            // by name.
            Invoke("Terminate", 1f);
        }
    }
}
