/*
 * Adds a score to a level record and extends the base JSON with a "score" key in both directions.
 */
using System;
using Oblarel.Triangle.Models.Json;
using SimpleJSON;
using UnityEngine;

namespace Oblarel.Triangle.Models
{
    [System.Serializable]
    public class TimeRecord : BaseRecord
    {
        [SerializeField] int _score;

        public TimeRecord()
        {
            // -1 marks a record with no score yet.
            _score = -1;
        }

        public int Score
        {
            get { return _score; }
            set { _score = value; }
        }

        #region JSON Serialization
        public override JSONClass ToJsonObject()
        {
            JSONClass json = base.ToJsonObject();
            json.Add("score", new JSONData(_score));
            return json;
        }

        public override void FromJsonOverwrite(JSONNode node)
        {
            // Base fields are read first, so the code and unlocked flag are set before the score.
            base.FromJsonOverwrite(node);
            _score = node["score"].AsInt;
        }
        #endregion
    }
}
