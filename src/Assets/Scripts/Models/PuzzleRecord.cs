/*
 * Adds a step count to a level record. A positive count marks the level completed, and Star
 * compares the count with the level design's minimum step count to give a rating from 0 to 3.
 */
using Oblarel.Triangle.Models.Json;
using SimpleJSON;
using UnityEngine;

namespace Oblarel.Triangle.Models
{
    [System.Serializable]
    public class PuzzleRecord : BaseRecord
    {
        [SerializeField] private int _step;
      
        public PuzzleRecord()
        {
            // -1 means no recorded step count, which IsCompleted treats as not completed.
            _step = -1;
        }

        public int Step 
        {
            get { return _step; }
            set { _step = value; }
        }

        public int Star 
        {
            get 
            {
                if (!IsCompleted) return 0;

                int numOfStar = 0;
                // Steps above the minimum; the design is looked up by this record's Code and cast
                // to PuzzleLevelDesign.
                int difference = Step - (LevelDb.Find (Code).Design as PuzzleLevelDesign).MinStep;
                // With MinStep 10: Step 10 gives 3 stars, Step 11 to 13 gives 2, Step 14 or more
                // gives 1, and a step count below the minimum also gives 1.
                if (difference == 0) 
                    numOfStar = 3;
                else if (difference > 0 && difference < 4)
                    numOfStar = 2;
                else 
                    numOfStar = 1;
                return numOfStar;
            }
        }

        public bool IsCompleted 
        {
            // A count of zero or -1 counts as not completed, so Star returns 0 for it.
            get { return _step > 0; }
        }
        
        #region JSON Serialization
        public override JSONClass ToJsonObject()
        {
            JSONClass json = base.ToJsonObject();
            json.Add("step", new JSONData(_step));
            return json;
        }

        public override void FromJsonOverwrite(JSONNode node)
        {
            base.FromJsonOverwrite(node);
            _step = node["step"].AsInt;
        }
		#endregion
    }
}
