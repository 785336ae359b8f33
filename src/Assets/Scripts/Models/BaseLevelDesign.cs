/*
 * Holds a level layout (a code, width and height, a pool of dots, placed dots and a tutorial
 * guide) and converts it to and from SimpleJSON. ToJsonObject writes each field under a fixed key
 * and nests the JSON of each Dot and of the Guide. FromJsonOverwrite reads the same keys back and
 * replaces both arrays and the guide with fresh objects. The string overloads only parse or print,
 * then go through the virtual node methods, so subclasses extend both directions by overriding
 * those.
 */
using Oblarel.Triangle.Models.Json;
using Oblarel.Triangle.Models.Tutorial;
using SimpleJSON;
using UnityEngine;

namespace Oblarel.Triangle.Models
{
    [System.Serializable]
    public class BaseLevelDesign
    {
        
		private string _code;
		private int _width;
		private int _height;
		private Dot[] _pool;
		private Dot[] _dots;
		private Guide _guide;

        public BaseLevelDesign()
        {
            _code = null;
			// A width and height of -1 mark dimensions that have not been set or loaded yet.
			_width = -1;
			_height = -1;
            _pool = new Dot[0];
            _dots = new Dot[0];
			_guide = new Guide();
        }

		public string Code
		{
			get { return _code; }
			set { _code = value; }
		}

		public int Width
		{
			get { return _width; }
			set { _width = value; }
		}

		public int Height
		{
			get { return _height; }
			set { _height = value; }
		}

		public Dot[] Pool
		{
			get { return _pool; }
			set { _pool = value; }
		}

		public Dot[] Dots
		{
			get { return _dots; }
			set { _dots = value; }
		}

		public Guide Guide
		{
			get { return _guide; }
			set { _guide = value; }
		}

		public bool HasGuide
		{
			get
			{
				// True when the guide holds one or more steps, which Guide.FromJsonOverwrite fills
				// from the "steps" array.
				return Guide.steps.Count > 0;
			}
		}

        #region JSON Serialization
		public virtual JSONClass ToJsonObject()
		{
			JSONClass json = new JSONClass ();
			json.Add ("code", new JSONData (Code));
			json.Add ("width", new JSONData (Width));
			json.Add ("height", new JSONData (Height));

			JSONArray pool = new JSONArray ();
			// Each dot writes its own object, so the JSON array keeps Pool's order, and
			// FromJsonOverwrite rebuilds the array in that same order.
			for (int i = 0; i < Pool.Length; i++)
			{
				pool.Add (Pool [i].ToJsonObject ());
			}
            json.Add ("pool", pool);

			JSONArray dots = new JSONArray ();
			for (int i = 0; i < Dots.Length; i++)
			{
				dots.Add (Dots [i].ToJsonObject ());
			}
            json.Add ("dots", dots);

			json.Add ("guide", Guide.ToJsonObject());
			return json;
		}

		public string ToJson()
		{
			return ToJsonObject ().ToString ();
		}

		public void FromJsonOverwrite (string json)
		{
			JSONNode node = SimpleJSON.JSON.Parse (json);
			// Dispatches to the virtual node overload, so a subclass instance also reads its own
			// extra keys through this string entry point.
			FromJsonOverwrite (node);
		}

		public virtual void FromJsonOverwrite (JSONNode node)
		{
			_code = node ["code"].Value;
			_width = node ["width"].AsInt;
			_height = node ["height"].AsInt;

			JSONArray pool = node["pool"].AsArray;
			// A new array is sized to the JSON array, so earlier pool dots are discarded rather
			// than merged.
			_pool = new Dot[pool.Count];
			int poolCount = pool.Count;
			for (int i = 0; i < poolCount; i++) 
			{
				Pool[i] = new Dot ();
				Pool [i].FromJsonOverwrite (pool[i]);
			}

			JSONArray dots = node["dots"].AsArray;
			_dots = new Dot[dots.Count];
			int dotsCount = dots.Count;
			for (int i = 0; i < dotsCount; i++)
			{
				_dots [i] = new Dot ();
				_dots [i].FromJsonOverwrite (dots [i]);
			}

			// The guide is replaced with a new instance before reading, so steps from an earlier
			// load do not remain.
			_guide = new Guide();
			Guide.FromJsonOverwrite (node ["guide"]);

			return;
		}
		#endregion
    }
}
