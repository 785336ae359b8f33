/*
 * One row of a ranking list. The setters write a rank, username and value into child Text fields
 * found in Awake. Highlight and Dehighlight swap the row between two colour sets.
 */
using B2Engine;
using UnityEngine;
using UnityEngine.UI;

namespace Oblarel.Triangle.General.UI
{
    public class RankBox : ViewBackup
    {
        public Image background;
        public Text rank;
        public Text username;
        public Text value;

        /// <summary>
        /// The "0" format prints the whole number, so rank 3 becomes "3.".
        /// </summary>
        public void SetRank(int _rank)
        {
            rank.text = string.Format("{0}.", _rank.ToString("0"));
        }

        public void SetUsername(string _username)
        {
            // A null username is shown as empty text.
            username.text = string.IsNullOrEmpty(_username) ? string.Empty : _username;
        }

        public void SetValue(int _value)
        {
            value.text = _value.ToString("0");
        }

        protected virtual void Awake()
        {
            // Find Children
            background = transform.Find<Image>("Background");
            rank = transform.Find<Text>("Rank");
            username = transform.Find<Text>("Username");
            value = transform.Find<Text>("Value");
        }

        public virtual void Initialize()
        {
        }

        /// <summary>
        /// An opaque orange background with white text marks the row. Dehighlight restores a
        /// half-transparent white background with grey text.
        /// </summary>
        public void Highlight()
        {
            background.color = new Color32(255, 128, 0, 255);
            rank.color = new Color32(255, 255, 255, 255);
            username.color = new Color32(255, 255, 255, 255);
            value.color = new Color32(255, 255, 255, 255);
        }

        public void Dehighlight()
        {
            background.color = new Color32(255, 255, 255, 128);
            rank.color = new Color32(128, 128, 128, 255);
            username.color = new Color32(128, 128, 128, 255);
            value.color = new Color32(128, 128, 128, 255);
        }
    }
}
