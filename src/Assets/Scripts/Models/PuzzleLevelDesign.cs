/*
 * Extends the level design with a minimum step count and a set of obstacles. Both JSON methods run
 * the base version first. The resulting object carries every base key plus "minStep" and
 * "obstacles", and loading replaces pool, dots and guide before it reads the obstacles.
 */
using Oblarel.Triangle.Models.Json;
using SimpleJSON;
using UnityEngine;

namespace Oblarel.Triangle.Models
{
    [System.Serializable]
    public class PuzzleLevelDesign : BaseLevelDesign
    {
        private int _minStep;
        private Obstacle[] _obstacles;

        public PuzzleLevelDesign()
        {
            // -1 marks a minimum step count that has not been set or loaded.
            _minStep = -1;
            _obstacles = new Obstacle[0];
        }

        public int MinStep
        {
            get { return _minStep; }
            set { _minStep = value; }
        }

        public Obstacle[] Obstacles
        {
            get { return _obstacles; }
            set { _obstacles = value; }
        }
        
        #region JSON Serialization
		public override JSONClass ToJsonObject ()
		{
			// The base object is extended in place, so the base keys come first, followed by these
			// keys.
			JSONClass json = base.ToJsonObject ();
			json.Add ("minStep", new JSONData (MinStep));

			JSONArray obstacles = new JSONArray ();
			for (int i = 0; i < Obstacles.Length; i++)
			{
				obstacles.Add (Obstacles [i].ToJsonObject ());
			}
			json.Add ("obstacles", obstacles);
			return json;
		}

		public override void FromJsonOverwrite (JSONNode node)
		{
			base.FromJsonOverwrite (node);
			_minStep = node ["minStep"].AsInt;

			JSONArray obstacles = node ["obstacles"].AsArray;
			// The obstacles are rebuilt from scratch, and any earlier array is discarded.
			_obstacles = new Obstacle[obstacles.Count];
			int obstaclesCount = obstacles.Count;
			for (int i = 0; i < obstaclesCount; i++)
			{
				_obstacles [i] = new Obstacle ();
				_obstacles [i].FromJsonOverwrite (obstacles [i]);
			}
		}
		#endregion
    }
}
